/*
 * Stand-in for Unity's UI (UnityEngine.UI), its events (UnityEngine.Events) and pointer events
 * (UnityEngine.EventSystems). The controls behave as in Unity: a click reaches a Button's onClick
 * and flips a Toggle only while the control is active and interactable, a Toggle raises
 * onValueChanged on change, and a ToggleGroup keeps at most one of its toggles on. No layout, no
 * rendering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { _listeners.Add(call); }
        public void RemoveListener(UnityAction call) { _listeners.Remove(call); }

        public void Invoke()
        {
            foreach (UnityAction call in _listeners.ToList())
                call();
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { _listeners.Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in _listeners.ToList())
                call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class EventSystem : MonoBehaviour { }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        [SerializeField]
        private string _text = string.Empty;
        public Font font;
        public int fontSize = 14;

        public string text { get { return _text; } set { _text = value; } }
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }

    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite;
        public Sprite pressedSprite;
        public Sprite disabledSprite;
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField]
        private bool _interactable = true;
        [SerializeField]
        private SpriteState _spriteState;

        public bool interactable { get { return _interactable; } set { _interactable = value; } }
        public SpriteState spriteState { get { return _spriteState; } set { _spriteState = value; } }

        /// <summary>
        /// Unlike Unity, which also requires the component to be enabled and any parent CanvasGroup
        /// to be interactable, this stub checks only that the GameObject is active in the hierarchy
        /// and the interactable flag is set.
        /// </summary>
        protected bool IsClickable() { return gameObject.activeInHierarchy && _interactable; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        /// <summary>
        /// The pointer data is ignored here, so tests may pass null; Unity's Button reads
        /// eventData.button to accept only left clicks and would throw on null.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsClickable())
                onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField]
        private bool _isOn;
        [SerializeField]
        private ToggleGroup _group;

        public ToggleEvent onValueChanged { get; } = new ToggleEvent();

        public ToggleGroup group
        {
            get { return _group; }
            // Unlike Unity, which removes the toggle from its old group and notifies the new group
            // if the toggle is on, this stub only adds it to the new group.
            set { _group = value; Register(); }
        }

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value)
                    return;
                _isOn = value;
                if (_group != null && gameObject.activeInHierarchy && (_isOn || (!_group.AnyTogglesOn() && !_group.allowSwitchOff)))
                {
                    _isOn = true;
                    _group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(_isOn);
            }
        }

        /// <summary>
        /// Unlike Unity, which registers with the group in OnEnable and unregisters in OnDisable,
        /// this stub registers once in Awake and never unregisters.
        /// </summary>
        private void Awake() { Register(); }

        private void Register()
        {
            if (_group != null && !_group._toggles.Contains(this))
                _group._toggles.Add(this);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsClickable())
                isOn = !isOn;
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        [SerializeField]
        private bool _allowSwitchOff;
        internal readonly List<Toggle> _toggles = new List<Toggle>();

        public bool allowSwitchOff { get { return _allowSwitchOff; } set { _allowSwitchOff = value; } }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in _toggles.ToList())
            {
                if (other != toggle)
                    other.isOn = false;
            }
        }

        public bool AnyTogglesOn() { return _toggles.Any(t => t != null && t.isOn); }

        public void SetAllTogglesOff()
        {
            bool old = _allowSwitchOff;
            _allowSwitchOff = true;
            foreach (Toggle toggle in _toggles.ToList())
                toggle.isOn = false;
            _allowSwitchOff = old;
        }
    }

    public class InputField : Selectable
    {
        [SerializeField]
        private Text _textComponent;
        [SerializeField]
        private string _text = string.Empty;

        public Text textComponent { get { return _textComponent; } set { _textComponent = value; } }

        /// <summary>What the player typed; the text component shows it.</summary>
        public string text
        {
            get { return _text; }
            set
            {
                _text = value ?? string.Empty;
                if (_textComponent != null)
                    _textComponent.text = _text;
            }
        }

        public int caretPosition { get; set; }
        public bool isFocused { get; private set; }

        public void DeactivateInputField() { isFocused = false; }
        /// <summary>
        /// The shift argument is ignored; Unity extends the selection when it is true.
        /// </summary>
        public void MoveTextEnd(bool shift) { caretPosition = _text.Length; }
    }

    public class ScrollRect : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _content;

        public RectTransform content { get { return _content; } set { _content = value; } }
        /// <summary>
        /// A plain stored value here; in Unity it is computed from and applied to the content's
        /// bounds.
        /// </summary>
        public float verticalNormalizedPosition { get; set; }
    }
}
