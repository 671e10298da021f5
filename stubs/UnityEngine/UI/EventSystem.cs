// Stand-in for Unity's UIBehaviour, EventSystem, event data and pointer handler interfaces (engine
// not on these machines). There is no UI hit-testing: the host names the UI object a finger presses
// (PointerInput.Press); that finger is over the UI until it is lifted, and each frame the EventSystem
// turns its moves and release into pointer events. Other touches go to the 3D view.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        /// <summary>Screen position of the pointer, in pixels.</summary>
        public Vector2 position { get; set; }

        /// <summary>Movement since the last event, in pixels.</summary>
        public Vector2 delta { get; set; }
    }

    /// <summary>Base of the UI components; the engine messages they need are virtual here.</summary>
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }

        protected virtual void OnDisable() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem current_;
        GameObject selected;
        /// <summary>The fingers pressed on UI objects, by finger id.</summary>
        internal readonly Dictionary<int, PointerInput.Pointer> pressed = new Dictionary<int, PointerInput.Pointer>();

        /// <summary>The EventSystem last enabled; null when it is disabled.</summary>
        public static EventSystem current { get { return current_; } set { current_ = value; } }

        protected override void OnEnable() { current_ = this; }

        protected override void OnDisable()
        {
            if (current_ == this) current_ = null;
        }

        /// <summary>Selects an object; an input field that loses the selection ends its edit.</summary>
        public void SetSelectedGameObject(GameObject obj)
        {
            if (obj == selected) return;
            GameObject old = selected;
            selected = obj;
            if (old != null)
            {
                UI.InputField field = old.GetComponent<UI.InputField>();
                if (field != null && field.isFocused) field.DeactivateInputField();
            }
        }

        /// <summary>Sends the pressed fingers' down, moves and release to their objects (the input module's part).</summary>
        void Update()
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch t = Input.GetTouch(i);
                if (!pressed.TryGetValue(t.fingerId, out PointerInput.Pointer press)) continue;
                if (t.phase == TouchPhase.Began) PointerInput.Down(press, t.position);
                else if (t.phase == TouchPhase.Moved) PointerInput.Move(press, t.position);
                else if (t.phase == TouchPhase.Ended)
                {
                    pressed.Remove(t.fingerId);
                    PointerInput.Release(press);
                }
            }
        }

        /// <summary>True while the finger pressed on a UI object is down.</summary>
        public bool IsPointerOverGameObject(int pointerId) { return pressed.ContainsKey(pointerId); }
    }
}
