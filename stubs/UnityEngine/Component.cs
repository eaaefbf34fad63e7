// Stand-in for Unity's Component and Behaviour (UnityEngine): attachment to a GameObject,
// component lookups and the enabled flag, plus the lifecycle hooks the other stand-ins use.
namespace UnityEngine
{
    /// <summary>Something attached to a GameObject; forwards lookups to it.</summary>
    public partial class Component : Object
    {
        private GameObject _gameObject;

        internal int Sequence { get; } = Engine.NextSequence();
        internal bool Awoken { get; set; }
        internal bool InAwake { get; set; }
        internal bool EnableCalled { get; set; }
        internal virtual bool EngineEnabled => true;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;

        internal override string NameCore
        {
            get => _gameObject?.name;
            set => _gameObject.name = value;
        }

        internal void Bind(GameObject owner) => _gameObject = owner;

        /// <summary>
        /// Any string is compared as it stands. Unity reports an error for a tag that is not
        /// defined in its tag manager; this stub does not.
        /// </summary>
        public bool CompareTag(string tag) => _gameObject.CompareTag(tag);

        internal virtual void OnEngineAwake()
        {
        }

        internal virtual void OnEngineEnable()
        {
        }

        internal virtual void OnEngineDisable()
        {
        }

        internal virtual void OnEngineDestroy()
        {
        }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public Component GetComponent(System.Type type) => _gameObject.GetComponent(type);

        public bool TryGetComponent<T>(out T component) => _gameObject.TryGetComponent(out component);

        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            _gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            _gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>(bool includeInactive = false) =>
            _gameObject.GetComponentInParent<T>(includeInactive);
    }

    /// <summary>A component that can be enabled and disabled (OnEnable / OnDisable).</summary>
    public partial class Behaviour : Component
    {
        [SerializeField]
        private bool _enabled = true;

        internal override bool EngineEnabled => _enabled;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (value)
                {
                    Engine.ActivateComponent(this);
                }
                else
                {
                    Engine.DeactivateComponent(this);
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && EnableCalled;
    }
}
