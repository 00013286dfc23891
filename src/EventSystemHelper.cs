using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public static class EventSystemHelper
{
    /// <summary>
    /// True when the EventSystem finds UI under the screen position.
    /// </summary>
    public static bool IsScreenPositionOnBlockingCursorUI(Vector2 screen_position)
    {
        PointerEventData pointer_event_data = new PointerEventData(EventSystem.current) { position = screen_position };
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointer_event_data, results);
        return results.Count > 0;
    }
}
