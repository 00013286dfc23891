// Plain stand-in of Unity UI's event system (UnityEngine.EventSystems) for running the game without Unity.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        static EventSystem() => EngineLoop.Resetting += () => current = null;

        private void OnEnable()
        {
            if (current == null) current = this;
        }

        private void OnDisable()
        {
            if (current == this) current = null;
        }

        /// <summary>UI has no geometry here, so nothing is ever under the pointer.</summary>
        public void RaycastAll(PointerEventData event_data, List<RaycastResult> raycast_results) => raycast_results.Clear();
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem event_system) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }

        public PointerEventData(EventSystem event_system) : base(event_system) { }
    }

    public struct RaycastResult { }
}
