// Stand-in for the Unity engine's UI parts: UnityEngine.UI (Image, Button with its click event),
// UnityEngine.Events (UnityEvent) and UnityEngine.EventSystems (EventSystem.current and whether
// the pointer is over UI). The host clicks buttons and says where the pointer is.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour { }

    public class Button : Behaviour
    {
        public Events.UnityEvent onClick { get; } = new Events.UnityEvent();
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        /// <summary>Host side: whether the current touch is over a UI element.</summary>
        public bool PointerOverUI { get; set; }
        void OnEnable() { current = this; }
        void OnDisable() { if (current == this) current = null; }
        public bool IsPointerOverGameObject() { return PointerOverUI; }
    }
}
