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

        /// <summary>True while the component is enabled and its GameObject active in the hierarchy.</summary>
        public bool IsActive()
        {
            return this != null && enabled && gameObject.activeInHierarchy;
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
            if (IsActive() && IsInteractable())
            {
                _onClick.Invoke();
            }
        }
    }

    /// <summary>A value kept inside [minValue, maxValue] that reports its changes.</summary>
    public class Slider : Selectable
    {
        [SerializeField] private float _minValue;
        [SerializeField] private float _maxValue = 1f;
        [SerializeField] private bool _wholeNumbers;
        [SerializeField] private float _value;
        [SerializeField] private UnityEvent<float> _onValueChanged = new UnityEvent<float>();

        public UnityEvent<float> onValueChanged => _onValueChanged;

        public float minValue
        {
            get => _minValue;
            set
            {
                _minValue = value;
                Set(_value, true);
            }
        }

        public float maxValue
        {
            get => _maxValue;
            set
            {
                _maxValue = value;
                Set(_value, true);
            }
        }

        public bool wholeNumbers
        {
            get => _wholeNumbers;
            set
            {
                _wholeNumbers = value;
                Set(_value, true);
            }
        }

        public float value
        {
            get => _value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(float input)
        {
            Set(input, false);
        }

        private void Set(float input, bool notify)
        {
            float v = input < _minValue ? _minValue : input > _maxValue ? _maxValue : input;
            if (_wholeNumbers)
            {
                v = System.MathF.Round(v);
            }

            if (v == _value)
            {
                return;
            }

            _value = v;
            if (notify)
            {
                _onValueChanged.Invoke(v);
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
            set => Set(value, true);
        }

        public void SetIsOnWithoutNotify(bool value)
        {
            Set(value, false);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                Set(!_isOn, true);
            }
        }

        private void Set(bool value, bool notify)
        {
            if (_isOn == value)
            {
                return;
            }

            _isOn = value;
            if (notify)
            {
                _onValueChanged.Invoke(value);
            }
        }
    }
}
