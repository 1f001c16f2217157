// Stand-in for Unity's UI controls (UnityEngine.UI): Selectable, Button, Toggle, InputField, Slider, ScrollRect.
// They hold values and their UnityEvents; pressing is done by the caller (the Player or a test)
// invoking onClick / setting isOn, as nothing here dispatches pointer events. Values sit in
// [SerializeField] fields so Instantiate copies them.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public virtual void Select() { }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    // Switch-off not allowed, as Unity's default. The toggles sit under the group's object, as views place them.
    public class ToggleGroup : UIBehaviour
    {
        internal void NotifyToggleOn(Toggle on)
        {
            foreach (Toggle t in GetComponentsInChildren<Toggle>(true))
                if (t != on && t.group == this && t.isOn) t.Set(false);
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;

        [SerializeField] ToggleGroup m_Group;

        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group { get => m_Group; set => m_Group = value; }

        // Setting a different value invokes onValueChanged, as in Unity. In a group the toggle that is
        // on stays on, and turning one on turns the others off first.
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value || (!value && m_Group != null)) return;
                if (m_Group != null) m_Group.NotifyToggleOn(this);
                Set(value);
            }
        }

        internal void Set(bool value)
        {
            m_IsOn = value;
            onValueChanged.Invoke(value);
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] int m_CharacterLimit;
        [SerializeField] Text m_TextComponent;

        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public int characterLimit { get => m_CharacterLimit; set => m_CharacterLimit = value; }
        public Text textComponent { get => m_TextComponent; set => m_TextComponent = value; }

        // Setting text applies characterLimit and invokes onValueChanged when it changes, as in Unity.
        public string text
        {
            get => m_Text;
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (m_Text == v) return;
                m_Text = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;
        [SerializeField] bool m_WholeNumbers;

        public SliderEvent onValueChanged = new SliderEvent();
        public bool wholeNumbers { get => m_WholeNumbers; set => m_WholeNumbers = value; }

        // Clamped to min..max (rounded with wholeNumbers); a change invokes onValueChanged.
        public float value { get => m_Value; set => Set(value, true); }

        void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (wholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Vertical = true;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public Vector2 velocity { get; set; }
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
    }
}
