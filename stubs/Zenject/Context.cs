// Small replacement for Zenject's Context, ProjectContext and SceneContext, written from the callers
// in src/ and the host: run the installers, inject, then drive the kernel from the Unity messages.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// A component owning one container: installs it (installers, injection, NonLazy) once, initializes
    /// on Start, ticks in Update/FixedUpdate and disposes when destroyed.
    /// </summary>
    public abstract class Context : MonoBehaviour
    {
        private DiContainer _container;
        private bool _initialized;

        public IEnumerable<MonoInstaller> Installers { get; set; } = Enumerable.Empty<MonoInstaller>();

        public DiContainer Container => Install();

        protected virtual Context Parent => null;

        protected abstract IEnumerable<MonoBehaviour> InjectTargets();

        internal DiContainer Install()
        {
            if (_container != null)
            {
                return _container;
            }

            _container = new DiContainer(Parent?.Install());
            foreach (var installer in Installers)
            {
                installer.Install(_container);
            }

            foreach (var behaviour in InjectTargets().ToList())
            {
                _container.Inject(behaviour);
            }

            _container.ResolveRoots();
            return _container;
        }

        protected virtual void Awake()
        {
            Install();
        }

        protected void Start()
        {
            Initialize();
        }

        protected void Update()
        {
            _container?.Tick();
        }

        protected void FixedUpdate()
        {
            _container?.FixedTick();
        }

        protected virtual void OnDestroy()
        {
            _container?.DisposeAll();
        }

        private void Initialize()
        {
            Parent?.Initialize();
            if (!_initialized)
            {
                _initialized = true;
                Install().InitializeAll();
            }
        }
    }

    /// <summary>
    /// The one context above every scene, made by the host under DontDestroyOnLoad. Installs lazily (on
    /// Start or when a SceneContext first needs it), so the host may set Installers after AddComponent.
    /// </summary>
    [DefaultExecutionOrder(-9999)]
    public class ProjectContext : Context
    {
        private static ProjectContext _instance;

        static ProjectContext()
        {
            Engine.Resetting += () => _instance = null;
        }

        internal static ProjectContext Instance => _instance;

        protected override void Awake()
        {
            _instance = this;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (ReferenceEquals(_instance, this))
            {
                _instance = null;
            }
        }

        protected override IEnumerable<MonoBehaviour> InjectTargets()
        {
            return GetComponentsInChildren<MonoBehaviour>(true);
        }
    }

    /// <summary>
    /// A scene's context: awakes before the scene's other behaviours, installs a child of the project
    /// container and injects every MonoBehaviour of its scene, active or not.
    /// </summary>
    [DefaultExecutionOrder(-9999)]
    public class SceneContext : Context
    {
        protected override Context Parent => ProjectContext.Instance;

        protected override IEnumerable<MonoBehaviour> InjectTargets()
        {
            return Engine.AllComponents<MonoBehaviour>(true).Where(b => b.gameObject.scene == gameObject.scene);
        }
    }
}
