// Stand-in for UnityEngine.EventSystems: the event system, pointer event data and the handler interfaces.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem currentSystem;

        public static EventSystem current
        {
            // When none is set, this creates a GameObject with an EventSystem and keeps it.
            // Unity's current is null until an EventSystem is enabled.
            get { return currentSystem ?? (currentSystem = new GameObject("EventSystem").AddComponent<EventSystem>()); }
            set { currentSystem = value; }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left,
            Right
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public InputButton button { get; set; }
        public int clickCount { get; set; }

        // No pointer input reaches the stand-in: the pointer never moves.
        public bool IsPointerMoving() => false;
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
