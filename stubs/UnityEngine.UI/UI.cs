// Stand-in for UnityEngine.UI: the widgets hold their state and call their events; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; }
        public bool raycastTarget { get; set; } = true;
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
    }
    public class MaskableGraphic : Graphic { }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
        public Font font { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool supportRichText { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite { get; set; }
        /// <summary>
        /// Here an alias of sprite; in Unity overrideSprite is a separate value, shown in place of
        /// sprite without changing it.
        /// </summary>
        public Sprite overrideSprite { get { return sprite; } set { sprite = value; } }
        public float fillAmount { get; set; } = 1f;
        public Type type { get; set; }
        public bool preserveAspect { get; set; }
        /// <summary>
        /// Does nothing in this stub; Unity resizes the RectTransform to the sprite's pixel size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class RawImage : MaskableGraphic { public Texture texture { get; set; } }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public Image image { get { return targetGraphic as Image ?? GetComponent<Image>(); } set { targetGraphic = value; } }
        public void Select() { EventSystems.EventSystem.current?.SetSelectedGameObject(gameObject); }
        public bool IsInteractable() { return interactable; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        bool on;
        ToggleGroup groupValue;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public Graphic graphic { get; set; }
        public ToggleGroup group
        {
            get { return groupValue; }
            set { groupValue = value; if (on && value != null) value.NotifyOn(this); }
        }
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                if (!value && groupValue != null && !groupValue.allowSwitchOff && groupValue.Members().All(t => t == this || !t.on) && isActiveAndEnabled) return;
                on = value;
                if (on && groupValue != null) groupValue.NotifyOn(this);
                onValueChanged.Invoke(on);
            }
        }
        /// <summary>
        /// Only sets the flag and leaves the group's other toggles as they are; Unity's version
        /// also turns them off, just without events.
        /// </summary>
        public void SetIsOnWithoutNotify(bool value) { on = value; }
    }

    public class ToggleGroup : Behaviour
    {
        public bool allowSwitchOff { get; set; }
        internal IEnumerable<Toggle> Members() { return Runtime.SceneObjects().SelectMany(g => g.GetComponents<Toggle>()).Where(t => t.group == this); }
        internal void NotifyOn(Toggle on) { foreach (Toggle t in Members().Where(t => t != on && t.isOn).ToList()) { t.SetIsOnWithoutNotify(false); t.onValueChanged.Invoke(false); } }
        public void SetAllTogglesOff() { foreach (Toggle t in Members().Where(t => t.isOn).ToList()) { t.SetIsOnWithoutNotify(false); t.onValueChanged.Invoke(false); } }
        public bool AnyTogglesOn() { return Members().Any(t => t.isOn); }
        public IEnumerable<Toggle> ActiveToggles() { return Members().Where(t => t.isOn && t.isActiveAndEnabled); }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        float val, min, max = 1f;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public bool wholeNumbers { get; set; }
        public RectTransform fillRect { get; set; }
        public float minValue { get { return min; } set { min = value; Set(val, false); } }
        public float maxValue { get { return max; } set { max = value; Set(val, false); } }
        public float value { get { return val; } set { Set(value, true); } }
        public float normalizedValue { get { return max == min ? 0 : (val - min) / (max - min); } set { value = min + value * (max - min); } }
        public void SetValueWithoutNotify(float v) { Set(v, false); }
        void Set(float v, bool notify)
        {
            float n = Mathf.Clamp(v, Math.Min(min, max), Math.Max(min, max));
            if (wholeNumbers) n = Mathf.Round(n);
            if (n == val) return;
            val = n;
            if (notify) onValueChanged.Invoke(val);
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text { get; set; }
            public Sprite image { get; set; }
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
        }
        public class DropdownEvent : UnityEvent<int> { }
        int val;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        Text caption;
        /// <summary>The widget's own caption, a child Text as the widget's prefab holds it.</summary>
        public Text captionText
        {
            get
            {
                if (caption == null)
                {
                    // Creates a child Label on first read when none was assigned; in Unity an
                    // unassigned captionText is simply null.
                    caption = new GameObject("Label", typeof(Text)).GetComponent<Text>();
                    caption.transform.SetParent(transform, false);
                }
                return caption;
            }
            set { caption = value; }
        }
        public Image captionImage { get; set; }
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public int value
        {
            get { return val; }
            set
            {
                int n = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
                if (n == val) { RefreshShownValue(); return; }
                val = n;
                RefreshShownValue();
                onValueChanged.Invoke(val);
            }
        }
        public void AddOptions(List<OptionData> list) { options.AddRange(list); RefreshShownValue(); }
        public void AddOptions(List<string> list) { options.AddRange(list.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void AddOptions(List<Sprite> list) { options.AddRange(list.Select(s => new OptionData(s))); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); val = 0; RefreshShownValue(); }
        /// <summary>
        /// Stores v as given, unlike Unity, which clamps it to the option range.
        /// </summary>
        public void SetValueWithoutNotify(int v) { val = v; RefreshShownValue(); }
        public void RefreshShownValue()
        {
            OptionData o = val < options.Count ? options[val] : null;
            if (gameObject != null) captionText.text = o?.text ?? "";
            if (captionImage != null) captionImage.sprite = o?.image;
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        string val = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public int characterLimit { get; set; }
        public ContentType contentType { get; set; }
        public Graphic placeholder { get; set; }
        public Text textComponent { get; set; }
        /// <summary>
        /// Never focused here, and ActivateInputField does nothing; in Unity that call gives the
        /// field keyboard focus.
        /// </summary>
        public bool isFocused { get { return false; } }
        public string text
        {
            get { return val; }
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == val) return;
                val = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }
        public void ActivateInputField() { }
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content { get; set; }
        /// <summary>
        /// Positions are only stored and move no content, unlike Unity's ScrollRect.
        /// </summary>
        public float horizontalNormalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; } = 1f;
        public Vector2 normalizedPosition { get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); } set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; } }
        public Vector2 velocity { get; set; }
        public void StopMovement() { velocity = Vector2.zero; }
    }

    /// <summary>
    /// The layout, fitter and mask components are empty and arrange or clip nothing.
    /// </summary>
    public class LayoutGroup : Behaviour { }
    public class GridLayoutGroup : LayoutGroup { }
    public class HorizontalLayoutGroup : LayoutGroup { }
    public class VerticalLayoutGroup : LayoutGroup { }
    public class ContentSizeFitter : Behaviour { }
    public class Mask : Behaviour { }
}

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
    }
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}
