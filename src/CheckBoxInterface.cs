/*
 * Shows the tick object only while the checkbox is selected.
 */
using UnityEngine;

public class CheckBoxInterface : MonoBehaviour
{
    public GameObject tick;

    public void SetSelected(bool is_selected)
    {
        tick.SetActive(is_selected);
    }
}
