/*
 * Registers the inspector-assigned day/night config and sun light as single instances, then binds
 * DayNightController as a non-lazy singleton so it is built at container startup.
 */
using BeachChaos.Gameplay.DayNightCycle;
using UnityEngine;
using Zenject;

namespace BeachChaos.Infrastructure.Installers
{
    public class DayNightInstaller : MonoInstaller
    {
        [SerializeField] private DayNightConfig _config;
        [SerializeField] private Light _sunLight;

        public override void InstallBindings()
        {
            Container.BindInstance(_config).AsSingle();
            Container.BindInstance(_sunLight).AsSingle();
            Container.BindInterfacesAndSelfTo<DayNightController>().AsSingle().NonLazy();
        }
    }
}
