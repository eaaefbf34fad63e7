// Small replacement for Zenject's MonoInstaller, written from its callers in src/.
using UnityEngine;

namespace Zenject
{
    /// <summary>A scene or project component that adds bindings to its context's container.</summary>
    public class MonoInstaller : MonoBehaviour
    {
        protected DiContainer Container { get; private set; }

        public virtual void InstallBindings()
        {
        }

        internal void Install(DiContainer container)
        {
            Container = container;
            InstallBindings();
        }
    }
}
