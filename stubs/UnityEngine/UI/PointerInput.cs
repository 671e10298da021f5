// Stand-in for the delivery of UI input by Unity's EventSystem and input module (engine not on these
// machines): the host names the UI object a user touches, and the pointer events go, as Unity's input
// module sends them, to the first object from there upward that handles their type, on every enabled
// handler of that object: pointer down, then up and click to the object that took the press, and
// begin drag, drag and end drag to the first drag handler. An exception thrown by a handler is printed
// and the host goes on, as Unity's EventSystem does.
using System;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class PointerInput
    {
        /// <summary>Centre of the object's rect in screen pixels (its world position if it has no rect).</summary>
        public static Vector2 ScreenPosition(GameObject target)
        {
            RectTransform rt = target.transform as RectTransform;
            return rt != null ? (Vector2)rt.TransformPoint(rt.rect.center) : (Vector2)target.transform.position;
        }

        /// <summary>A finger pressed on a UI object (Unity's pointer event data): the object under it, the
        /// objects that took its pointer down and its drag, and whether the drag has begun.</summary>
        internal class Pointer
        {
            internal GameObject target, press, drag;
            internal Vector2 start, position;
            internal bool dragging;
        }

        /// <summary>A tap: pointer down, up and click on an active object at once; false when it is inactive.</summary>
        public static bool Click(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return false;
            Pointer p = new Pointer { target = target };
            Down(p, ScreenPosition(target));
            Release(p);
            return true;
        }

        /// <summary>Puts a finger down on an active UI object at a screen point; the EventSystem then sends its
        /// events as the finger moves and lifts. False when the object is inactive.</summary>
        public static bool Press(GameObject target, int finger, Vector2 position)
        {
            if (target == null || !target.activeInHierarchy || EventSystem.current == null) return false;
            EventSystem.current.pressed[finger] = new Pointer { target = target };
            Input.SetTouch(finger, TouchPhase.Began, position);
            return true;
        }

        /// <summary>Pointer down: the selectable under it (if interactable) becomes the selected object; the first
        /// object upward that handles pointer down (or else click) takes the press, the first that handles drag the drag.</summary>
        internal static void Down(Pointer p, Vector2 position)
        {
            p.start = p.position = position;
            Selectable sel = p.target.GetComponentInParent<Selectable>();
            Catch(() =>
            {
                if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(sel != null && sel.Usable() ? sel.gameObject : null);
            });
            p.press = Handler<IPointerDownHandler>(p.target);
            Send<IPointerDownHandler>(p.press, p, Vector2.zero, h => h.OnPointerDown);
            if (p.press == null) p.press = Handler<IPointerClickHandler>(p.target);
            p.drag = Handler<IDragHandler>(p.target);
        }

        /// <summary>A move of the pressed finger: past the drag threshold the drag begins (a press elsewhere is
        /// released and will not click), then each move is a drag.</summary>
        internal static void Move(Pointer p, Vector2 position)
        {
            Vector2 delta = position - p.position;
            p.position = position;
            if (p.drag == null) return;
            if (!p.dragging && (position - p.start).sqrMagnitude >= DragThreshold * DragThreshold)
            {
                p.dragging = true;
                Send<IBeginDragHandler>(p.drag, p, delta, h => h.OnBeginDrag);
                if (p.press != p.drag)
                {
                    Send<IPointerUpHandler>(p.press, p, delta, h => h.OnPointerUp);
                    p.press = null;
                }
            }
            if (p.dragging) Send<IDragHandler>(p.drag, p, delta, h => h.OnDrag);
        }

        /// <summary>The finger lifts: pointer up to the pressed object, a click if it handles the click under the
        /// finger and no drag took the press, then the end of the drag.</summary>
        internal static void Release(Pointer p)
        {
            Send<IPointerUpHandler>(p.press, p, Vector2.zero, h => h.OnPointerUp);
            if (p.press != null && p.press == Handler<IPointerClickHandler>(p.target)) Send<IPointerClickHandler>(p.press, p, Vector2.zero, h => h.OnPointerClick);
            if (p.dragging) Send<IEndDragHandler>(p.drag, p, Vector2.zero, h => h.OnEndDrag);
        }

        /// <summary>Types into an input field: focus, text (onValueChanged), end of edit (onEndEdit).</summary>
        public static bool Type(InputField field, string text)
        {
            if (!field.Usable()) return false;
            Catch(() =>
            {
                field.ActivateInputField();
                field.text = text;
                field.DeactivateInputField();
            });
            return true;
        }

        /// <summary>Picks option n of a dropdown (onValueChanged when it changes).</summary>
        public static bool Choose(Dropdown dropdown, int n)
        {
            if (!dropdown.Usable()) return false;
            Catch(() => dropdown.value = n);
            return true;
        }

        /// <summary>Moves a slider to v (clamped; onValueChanged when it changes).</summary>
        public static bool Slide(Slider slider, float v)
        {
            if (!slider.Usable()) return false;
            Catch(() => slider.value = v);
            return true;
        }

        /// <summary>Sets a toggle on or off (onValueChanged when it changes).</summary>
        public static bool SetToggle(Toggle toggle, bool on)
        {
            if (!toggle.Usable()) return false;
            Catch(() => toggle.isOn = on);
            return true;
        }

        /// <summary>Pixels a pressed finger moves before a drag begins (EventSystem.pixelDragThreshold).</summary>
        const float DragThreshold = 10;

        static bool Handles<T>(Component c) where T : class, IEventSystemHandler
        {
            return c is T && !(c is Behaviour b && !b.isActiveAndEnabled);
        }

        /// <summary>The first object from target upward with an enabled handler of T (ExecuteEvents.GetEventHandler).</summary>
        static GameObject Handler<T>(GameObject target) where T : class, IEventSystemHandler
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                foreach (Component c in t.gameObject.GetComponents<Component>())
                {
                    if (Handles<T>(c)) return t.gameObject;
                }
            }
            return null;
        }

        /// <summary>Sends the event to every enabled handler of T on the object (ExecuteEvents.Execute).</summary>
        static void Send<T>(GameObject target, Pointer p, Vector2 delta, Func<T, Action<PointerEventData>> method) where T : class, IEventSystemHandler
        {
            if (target == null) return;
            PointerEventData data = new PointerEventData(EventSystem.current) { position = p.position, delta = delta };
            foreach (Component c in target.GetComponents<Component>())
            {
                if (Handles<T>(c)) Catch(() => method(c as T)(data));
            }
        }

        static void Catch(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
