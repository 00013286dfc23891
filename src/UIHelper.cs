/*
 * Immediately rebuilds the layout of each direct child of parent that is a RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;

public static class UIHelper
{
    public static void RebuildAllChildrenLayouts(Transform parent)
    {
        foreach (Transform child in parent)
        {
            if (child is RectTransform rect_transform)
                LayoutRebuilder.ForceRebuildLayoutImmediate(rect_transform);
        }
    }
}
