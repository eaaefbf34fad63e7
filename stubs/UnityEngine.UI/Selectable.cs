// Stand-in for Unity's Selectable, Button, Slider and Toggle (UnityEngine.UI): state and events.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A control that can be switched off by its own interactable flag or by a CanvasGroup above it.
    /// </summary>
    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool _interactable = true;

        public bool interactable
        {
            get => _interactable;
            set => _interactable = value;
        }

        public virtual bool IsInteractable()
        {
            if (!_interactable)
            {
                return false;
            }

            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable)
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>Invokes onClick when clicked while active, enabled and interactable.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [SerializeField] private UnityEvent _onClick = new UnityEvent();

        public UnityEvent onClick => _onClick;

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable())
            {
                _onClick.Invoke();
            }
        }
    }

    /// <summary>A value kept inside its range that reports its changes.</summary>
    public class Slider : Selectable
    {
        [SerializeField] private float _minValue;
        [SerializeField] private float _maxValue = 1f;
        [SerializeField] private float _value;
        [SerializeField] private UnityEvent<float> _onValueChanged = new UnityEvent<float>();

        public UnityEvent<float> onValueChanged => _onValueChanged;

        public float value
        {
            get => _value;
            set
            {
                float v = Mathf.Clamp(value, _minValue, _maxValue);
                if (v != _value)
                {
                    _value = v;
                    _onValueChanged.Invoke(v);
                }
            }
        }
    }

    /// <summary>An on/off switch that reports its changes and flips when clicked.</summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        [SerializeField] private bool _isOn;
        [SerializeField] private UnityEvent<bool> _onValueChanged = new UnityEvent<bool>();

        public UnityEvent<bool> onValueChanged => _onValueChanged;

        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn != value)
                {
                    _isOn = value;
                    _onValueChanged.Invoke(value);
                }
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable())
            {
                isOn = !_isOn;
            }
        }
    }
}
