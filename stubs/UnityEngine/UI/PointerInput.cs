// Stand-in for the delivery of UI input by Unity's EventSystem and input module (engine not on these
// machines): the host names the UI object a user touches, and each pointer event goes to the first
// object from there upward that handles it, on every enabled handler of that object. An exception
// thrown by a handler is printed and the host goes on, as Unity's EventSystem does.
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

        /// <summary>Pointer down, up and click on an active object; false when it is inactive.</summary>
        public static bool Click(GameObject target)
        {
            if (!Down(target)) return false;
            Up(target);
            Send<IPointerClickHandler>(target, Vector2.zero, h => h.OnPointerClick);
            return true;
        }

        /// <summary>Pointer down: the selectable under it (if interactable) becomes the selected object.</summary>
        public static bool Down(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return false;
            Selectable sel = target.GetComponentInParent<Selectable>();
            Catch(() =>
            {
                if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(sel != null && sel.Usable() ? sel.gameObject : null);
            });
            Send<IPointerDownHandler>(target, Vector2.zero, h => h.OnPointerDown);
            return true;
        }

        public static bool Up(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return false;
            Send<IPointerUpHandler>(target, Vector2.zero, h => h.OnPointerUp);
            return true;
        }

        public static bool Drag(GameObject target, Vector2 delta)
        {
            if (target == null || !target.activeInHierarchy) return false;
            Send<IDragHandler>(target, delta, h => h.OnDrag);
            return true;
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

        static void Send<T>(GameObject target, Vector2 delta, Func<T, Action<PointerEventData>> method) where T : class, IEventSystemHandler
        {
            PointerEventData data = new PointerEventData(EventSystem.current) { position = ScreenPosition(target) + delta, delta = delta };
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                bool found = false;
                foreach (Component c in t.gameObject.GetComponents<Component>())
                {
                    if (!(c is T handler) || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
                    found = true;
                    Catch(() => method(handler)(data));
                }
                if (found) return;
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
