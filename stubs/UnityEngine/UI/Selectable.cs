// Stand-in for Unity's UI Selectable, Button, Toggle, Slider, InputField and Dropdown (engine not on
// these machines): data holders with their events. Setting a value from code sends onValueChanged
// when the value changes, as in Unity; clicks come from the host through PointerInput.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        [SerializeField] Color m_NormalColor;
        [SerializeField] Color m_HighlightedColor;
        [SerializeField] Color m_PressedColor;
        [SerializeField] Color m_DisabledColor;
        [SerializeField] float m_ColorMultiplier;
        [SerializeField] float m_FadeDuration;

        public Color normalColor { get { return m_NormalColor; } set { m_NormalColor = value; } }

        public Color highlightedColor { get { return m_HighlightedColor; } set { m_HighlightedColor = value; } }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    m_NormalColor = new Color32(255, 255, 255, 255),
                    m_HighlightedColor = new Color32(245, 245, 245, 255),
                    m_PressedColor = new Color32(200, 200, 200, 255),
                    m_DisabledColor = new Color32(200, 200, 200, 128),
                    m_ColorMultiplier = 1f,
                    m_FadeDuration = 0.1f,
                };
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }

        /// <summary>The graphic the selectable tints; when none is set, the Graphic on the same object.</summary>
        public Graphic targetGraphic
        {
            get
            {
                if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
                return m_TargetGraphic;
            }
            set { m_TargetGraphic = value; }
        }

        public Image image { get { return targetGraphic as Image; } }

        /// <summary>False when not interactable or when a CanvasGroup above says not interactable.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            // Unity's Selectable stops this walk at a CanvasGroup whose ignoreParentGroups is set;
            // this loop checks every CanvasGroup up to the root.
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable) return false;
                }
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        internal bool Usable() { return IsActive() && IsInteractable(); }

        /// <summary>Unity's tints the control while pressed (nothing is drawn here); as a handler it takes the
        /// press, so no object above the control gets it.</summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }

        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Unity's Button invokes onClick only for the left mouse button; this stub never looks
            // at eventData, so any click invokes it while usable.
            if (Usable()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn = true;
        [SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // As with Button, Unity's Toggle ignores clicks other than the left button; here any
            // click flips isOn.
            if (Usable()) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue = 0f;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;
        [SerializeField] RectTransform m_FillRect;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>
        /// Unity's Slider moves this fill rect's anchors to follow the value; this stub only stores
        /// the rect and never moves it.
        /// </summary>
        public RectTransform fillRect { get { return m_FillRect; } set { m_FillRect = value; } }

        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                m_MinValue = value;
                this.value = m_Value;
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;
                this.value = m_Value;
            }
        }

        /// <summary>Clamped to minValue..maxValue.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (m_Value == v) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }

        /// <summary>Sets the clamped value without sending onValueChanged, as Unity's Slider does.</summary>
        public void SetValueWithoutNotify(float input) { m_Value = Mathf.Clamp(input, m_MinValue, m_MaxValue); }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] Text m_TextComponent;
        bool focused;

        /// <summary>The Text that shows the field's text; it follows every change.</summary>
        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }

        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }

        public string text
        {
            get { return m_Text; }
            set
            {
                if (value == null) value = "";
                if (m_Text == value) return;
                m_Text = value;
                if (m_TextComponent != null) m_TextComponent.text = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        /// <summary>True while the field is being edited.</summary>
        public bool isFocused { get { return focused; } }

        public void ActivateInputField()
        {
            // Unity's InputField only becomes focused on its next update after this call; this
            // stub sets focus at once, so isFocused is true right away.
            if (Usable()) focused = true;
        }

        /// <summary>Ends the edit: onEndEdit gets the text.</summary>
        public void DeactivateInputField()
        {
            if (!focused) return;
            focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        protected override void OnDisable() { focused = false; }

        public virtual void OnPointerClick(PointerEventData eventData) { ActivateInputField(); }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;

            public OptionData() { }

            public OptionData(string text) { m_Text = text; }

            public string text { get { return m_Text; } set { m_Text = value; } }
        }

        [SerializeField] int m_Value;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }

        /// <summary>Index of the chosen option, clamped to the options when there are any.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                int v = m_Options.Count > 0 ? Mathf.Clamp(value, 0, m_Options.Count - 1) : value;
                if (m_Value == v) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }
}
