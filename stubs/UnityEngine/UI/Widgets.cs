// Stand-in for Unity's uGUI (UnityEngine.UI) value widgets: InputField, Slider, Toggle, Dropdown, Scrollbar, ScrollRect keep state and raise their events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private Text m_TextComponent;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        private bool m_Focused;

        public string text { get { return m_Text; } set { SetText(value, true); } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public bool isFocused { get { return m_Focused; } }

        private void SetText(string value, bool sendCallback)
        {
            value = value ?? "";
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (m_Text == value) return;
            m_Text = value;
            if (m_TextComponent) m_TextComponent.text = value;
            if (sendCallback) m_OnValueChanged.Invoke(value);
        }

        // Focus: the field becomes the selected object and takes typed text until it is deactivated or deselected.
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            // Focus is taken at once here, even without a text component, whereas Unity only
            // queues activation and focuses in its next LateUpdate.
            m_Focused = true;
            Select();
        }

        public void DeactivateInputField()
        {
            if (!m_Focused) return;
            m_Focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData) { ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;
        [SerializeField] private RectTransform m_HandleRect;
        [SerializeField] private RectTransform m_FillRect;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue { get { return m_MinValue; } set { if (m_MinValue != value) { m_MinValue = value; Set(m_Value, true); } } }
        public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue != value) { m_MaxValue = value; Set(m_Value, true); } } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { if (m_WholeNumbers != value) { m_WholeNumbers = value; Set(m_Value, true); } } }
        public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value, true); } }
        public float normalizedValue
        {
            get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); }
            set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        }

        // The handle graphic (an Image under the slider); made when the slider was built without one.
        public RectTransform handleRect
        {
            get
            {
                // Unity's getter returns the field as it is, null included, whereas this one
                // creates a "Handle" child with an Image, or adds an Image to a handle that lacks
                // one.
                if (!m_HandleRect) m_HandleRect = UIStandIn.Child<Image>(this, "Handle").rectTransform;
                else if (!m_HandleRect.GetComponent<Image>()) m_HandleRect.gameObject.AddComponent<Image>();
                return m_HandleRect;
            }
            set { m_HandleRect = value; }
        }

        protected virtual void Set(float input, bool sendCallback)
        {
            float v = input < m_MinValue ? m_MinValue : input > m_MaxValue ? m_MaxValue : input;
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] private float m_Value;
        [SerializeField] private float m_Size = 0.2f;
        [SerializeField] private ScrollEvent m_OnValueChanged = new ScrollEvent();

        /// <summary>
        /// There are no steps here, whereas Unity's getter rounds the value to numberOfSteps when
        /// that is above one.
        /// </summary>
        public float value { get { return m_Value; } set { Set(value, true); } }
        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }

        private void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp01(input);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        [SerializeField] private Scrollbar m_VerticalScrollbar;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public Scrollbar horizontalScrollbar { get { return m_HorizontalScrollbar ? m_HorizontalScrollbar : (m_HorizontalScrollbar = UIStandIn.Child<Scrollbar>(this, "Scrollbar Horizontal")); } set { m_HorizontalScrollbar = value; } }
        // The scroll position is kept by the scrollbars (made when the scroll view was built without them).
        public Scrollbar verticalScrollbar { get { return m_VerticalScrollbar ? m_VerticalScrollbar : (m_VerticalScrollbar = UIStandIn.Child<Scrollbar>(this, "Scrollbar Vertical")); } set { m_VerticalScrollbar = value; } }
        /// <summary>
        /// The position is only the scrollbar value, so content is never moved and its size plays
        /// no part, whereas Unity derives the position from the content and viewport bounds and
        /// moves the content when it is set.
        /// </summary>
        public float horizontalNormalizedPosition { get { return horizontalScrollbar.value; } set { horizontalScrollbar.value = value; } }
        public float verticalNormalizedPosition { get { return verticalScrollbar.value; } set { verticalScrollbar.value = value; } }
        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();

        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

        /// <summary>
        /// No ToggleGroup is consulted, so turning this toggle on never turns other toggles in a
        /// group off, as Unity does.
        /// </summary>
        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (sendCallback) m_OnValueChanged.Invoke(value);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            [SerializeField] private Sprite m_Image;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public OptionData(Sprite image) { m_Image = image; }
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }
            public string text { get { return m_Text; } set { m_Text = value; } }
            public Sprite image { get { return m_Image; } set { m_Image = value; } }
        }

        [Serializable]
        public class OptionDataList
        {
            [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
            public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private Text m_CaptionText;
        [SerializeField] private Image m_CaptionImage;
        [SerializeField] private int m_Value;
        [SerializeField] private OptionDataList m_Options = new OptionDataList();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public List<OptionData> options { get { return m_Options.options; } set { m_Options.options = value; RefreshShownValue(); } }
        public int value { get { return m_Value; } set { Set(value, true); } }

        // Clamped to the options when there are any (a dropdown built without its authored options keeps any index).
        private void Set(int input, bool sendCallback)
        {
            int count = options.Count;
            // In play mode Unity ignores a value assigned while there are no options, whereas here
            // it is stored, floored at zero.
            int v = count > 0 ? Mathf.Clamp(input, 0, count - 1) : Math.Max(0, input);
            if (m_Value == v) return;
            m_Value = v;
            RefreshShownValue();
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }

        public void RefreshShownValue()
        {
            OptionData data = m_Value >= 0 && m_Value < options.Count ? options[m_Value] : null;
            if (m_CaptionText) m_CaptionText.text = data != null && data.text != null ? data.text : "";
            if (m_CaptionImage) m_CaptionImage.sprite = data != null ? data.image : null;
        }

        public void AddOptions(List<OptionData> options) { this.options.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options) { foreach (string s in options) this.options.Add(new OptionData(s)); RefreshShownValue(); }
        public void AddOptions(List<Sprite> options) { foreach (Sprite s in options) this.options.Add(new OptionData(s)); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }
    }

    // Not Unity API: makes a blank child widget where a prefab would have carried one.
    internal static class UIStandIn
    {
        internal static T Child<T>(Component parent, string name) where T : Component
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }
    }
}
