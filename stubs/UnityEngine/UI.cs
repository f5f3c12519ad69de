// Stand-in for Unity's UI, its events and its event system: the controls hold their state and fire
// their events as Unity's do. Nothing is drawn; host/ reads the texts.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public override void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (UnityAction l in listeners.ToList()) l(); }
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public override void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> l in listeners.ToList()) l(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData { }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public class EventSystem : Behaviour
    {
        static EventSystem instance;
        public static EventSystem current
        {
            // When no EventSystem is set, reading current here creates a GameObject holding a new
            // one, so current is never null. Unity's EventSystem.current stays null until an
            // EventSystem exists.
            get { return instance != null ? instance : (instance = new GameObject("EventSystem").AddComponent<EventSystem>()); }
            set { instance = value; }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData()); }

        /// The input module's part: Return or Enter submits the selected object.
        internal void Submit()
        {
            GameObject selected = currentSelectedGameObject;
            if (selected == null || !selected.activeInHierarchy) return;
            foreach (ISubmitHandler h in selected.GetComponents<ISubmitHandler>()) h.OnSubmit(new BaseEventData());
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData data)
        {
            currentSelectedGameObject = selected;
            if (selected == null) return;
            // Selecting the object that is already selected calls OnSelect again, and the object
            // selected before gets no deselect message. Unity returns early for the same object
            // and sends OnDeselect to the old one.
            foreach (ISelectHandler h in selected.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == selected).OfType<ISelectHandler>().ToList())
                h.OnSelect(data);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        string value = string.Empty;
        public virtual string text { get { return value; } set { this.value = value ?? string.Empty; } }
        public TextAnchor alignment { get; set; }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class GraphicRaycaster : Behaviour { }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
        /// <summary>
        /// The setter ignores its argument, and the getter reads the Image on the same object; in
        /// Unity, image sets and reads targetGraphic.
        /// </summary>
        public Image image { get { return GetComponent<Image>(); } set { } }
        public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.white };
        public SpriteState spriteState { get; set; }
        public virtual void Select() { EventSystem.current.SetSelectedGameObject(gameObject); }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent clicked = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return clicked; } set { clicked = value; } }

        public void OnPointerClick(PointerEventData eventData)
        {
            // The event data is ignored, so a click with any pointer button fires onClick; Unity's
            // Button answers only the left button.
            if (interactable && enabled && gameObject.activeInHierarchy) onClick.Invoke();
        }

        public void OnSubmit(BaseEventData eventData) { OnPointerClick(null); }
    }

    public class ToggleGroup : Behaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }

        internal void NotifyToggleOn(Toggle on)
        {
            foreach (Toggle t in toggles.ToList())
                if (t != on) t.isOn = false;
        }

        public void SetAllTogglesOff()
        {
            bool old = allowSwitchOff;
            allowSwitchOff = true;
            foreach (Toggle t in toggles.ToList()) t.isOn = false;
            allowSwitchOff = old;
        }

        public IEnumerable<Toggle> ActiveToggles() { return toggles.Where(t => t.isOn); }
    }

    /// <summary>
    /// Unlike Unity's Toggle, this one is no ISubmitHandler, so a submit from the event system does
    /// not flip it.
    /// </summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        ToggleEvent changed = new ToggleEvent();
        bool on;
        ToggleGroup toggleGroup;

        public ToggleEvent onValueChanged { get { return changed; } set { changed = value; } }

        public ToggleGroup group
        {
            get { return toggleGroup; }
            set
            {
                if (toggleGroup != null) toggleGroup.toggles.Remove(this);
                toggleGroup = value;
                if (value != null && !value.toggles.Contains(this)) value.toggles.Add(this);
            }
        }

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                if (!value && toggleGroup != null && !toggleGroup.allowSwitchOff && !toggleGroup.toggles.Any(t => t != this && t.on)) return;
                on = value;
                if (on && toggleGroup != null) toggleGroup.NotifyToggleOn(this);
                onValueChanged.Invoke(on);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && enabled && gameObject.activeInHierarchy) isOn = !isOn;
        }
    }

    public class InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        string value = string.Empty;
        Text textComp;
        OnChangeEvent changed = new OnChangeEvent();
        SubmitEvent endEdit = new SubmitEvent();

        public OnValidateInput onValidateInput { get; set; }
        public OnChangeEvent onValueChange { get { return changed; } set { changed = value; } }
        public OnChangeEvent onValueChanged { get { return changed; } set { changed = value; } }
        public SubmitEvent onEndEdit { get { return endEdit; } set { endEdit = value; } }

        /// The Text that shows what was typed.
        public Text textComponent
        {
            get { return textComp ?? (textComp = transform.Find("Text").gameObject.GetComponent<Text>()); }
            set { textComp = value; }
        }

        public string text
        {
            get { return value; }
            set
            {
                string v = value ?? string.Empty;
                if (v == this.value) return;
                this.value = v;
                textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>
        /// Empty body: Unity's version focuses the field for typing.
        /// </summary>
        public void ActivateInputField() { }

        /// What typing does: each character passes onValidateInput, then the edit ends.
        public void Type(string typed)
        {
            text = string.Empty;
            foreach (char ch in typed)
            {
                char c = onValidateInput != null ? onValidateInput(value, value.Length, ch) : ch;
                if (c != '\0') text = value + c;
            }
            onEndEdit.Invoke(value);
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        int selected;
        List<OptionData> optionList = new List<OptionData>();
        DropdownEvent changed = new DropdownEvent();
        Text caption, item;

        public List<OptionData> options { get { return optionList; } set { optionList = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get { return changed; } set { changed = value; } }
        public Text captionText { get { return caption ?? (caption = transform.Find("Label").gameObject.GetComponent<Text>()); } set { caption = value; } }
        public Text itemText { get { return item ?? (item = transform.Find("Template/Item/Label").gameObject.GetComponent<Text>()); } set { item = value; } }

        public int value
        {
            get { return selected; }
            set
            {
                int v = optionList.Count == 0 ? 0 : Math.Max(0, Math.Min(value, optionList.Count - 1));
                if (v == selected) { RefreshShownValue(); return; }
                selected = v;
                RefreshShownValue();
                onValueChanged.Invoke(selected);
            }
        }

        public void RefreshShownValue()
        {
            captionText.text = selected < optionList.Count ? optionList[selected].text : string.Empty;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        float current;
        SliderEvent changed = new SliderEvent();
        public SliderEvent onValueChanged { get { return changed; } set { changed = value; } }

        public float value
        {
            get { return current; }
            set
            {
                // There is no minValue or maxValue and no clamping; Unity clamps the value to the
                // slider's range, 0 to 1 by default.
                if (current == value) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }
        float current;
        ScrollEvent changed = new ScrollEvent();
        public ScrollEvent onValueChanged { get { return changed; } set { changed = value; } }

        public float value
        {
            get { return current; }
            set
            {
                float v = Math.Max(0, Math.Min(1, value));
                if (current == v) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
