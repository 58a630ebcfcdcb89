// Stand-in for UnityEngine.EventSystems: the EventSystem's selection, the event data and the handler interfaces.
using System.Linq;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual void Use() => m_Used = true;
        public virtual bool used => m_Used;
    }

    public class BaseEventData : AbstractEventData
    {
        readonly EventSystem _eventSystem;
        public BaseEventData(EventSystem eventSystem) { _eventSystem = eventSystem; }
        public GameObject selectedObject { get => _eventSystem.currentSelectedGameObject; set => _eventSystem.SetSelectedGameObject(value); }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public int clickCount { get; set; }
    }

    /// <summary>Keeps the selected object; Select/Deselect go to its ISelectHandler/IDeselectHandler components.</summary>
    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;
        GameObject _selected;
        bool _selecting;

        public static EventSystem current
        {
            get => _current ? _current : null;
            set => _current = value;
        }

        public GameObject firstSelectedGameObject;
        public GameObject currentSelectedGameObject => _selected ? _selected : null;
        public bool alreadySelecting => _selecting;
        public bool sendNavigationEvents { get; set; } = true;

        void OnEnable() { if (!_current) _current = this; }
        /// <summary>
        /// Disabling the current system leaves current null here even if another one is enabled,
        /// while Unity then makes the next enabled EventSystem current.
        /// </summary>
        void OnDisable() { if (_current == this) _current = null; }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A nested call made while a selection change is running is ignored silently here,
            // while Unity also ignores it but logs an error.
            if (_selecting) return;
            if (selected == currentSelectedGameObject) return;
            _selecting = true;
            try
            {
                if (currentSelectedGameObject)
                    foreach (var h in currentSelectedGameObject.GetComponents<IDeselectHandler>().Where(h => ((Behaviour)h).isActiveAndEnabled)) h.OnDeselect(pointer);
                _selected = selected;
                if (selected)
                    foreach (var h in selected.GetComponents<ISelectHandler>().Where(h => ((Behaviour)h).isActiveAndEnabled)) h.OnSelect(pointer);
            }
            finally { _selecting = false; }
        }
    }
}
