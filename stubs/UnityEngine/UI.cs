// A plain stand-in for the Unity engine, which can't run here: the UI components and the event
// system.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public RectTransform rectTransform = new RectTransform();
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        // The host says whether the pointer is over a UI element.
        public static bool pointerOverUI;

        public static EventSystem current => (EventSystem)Object.FindObjectOfType(typeof(EventSystem));

        public bool IsPointerOverGameObject() => pointerOverUI;
    }
}
