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
        // The host says whether the pointer in use is over a UI element: the mouse, pointer -1, or
        // else the first touch, by its fingerId.
        public static bool pointerOverUI;

        public static EventSystem current => (EventSystem)Object.FindObjectOfType(typeof(EventSystem));

        public bool IsPointerOverGameObject(int pointerId) => pointerOverUI && pointerId == (Input.touchCount > 0 ? Input.GetTouch(0).fingerId : -1);
    }
}
