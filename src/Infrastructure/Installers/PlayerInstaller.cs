/*
 * Binds the player scene's serialized view and configs, then its services, controllers, tools and
 * facade, all as singletons. Optional assets (detector and shovel configs, whistle sound, camera,
 * focus volume) are bound only when assigned, so an unassigned one simply has no binding.
 * BindInterfacesTo exposes a class only through its interfaces, while BindInterfacesAndSelfTo also
 * lets the concrete class be injected by type, as done for the look, interaction, detector and
 * tool controllers.
 */
using BeachChaos.Gameplay.Inventory;
using BeachChaos.Gameplay.Player;
using BeachChaos.Gameplay.Player.Controllers;
using BeachChaos.Gameplay.Tools;
using BeachChaos.Services.Audio;
using BeachChaos.Services.Camera;
using BeachChaos.Services.VolumeEffects;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.Rendering;
using Zenject;

namespace BeachChaos.Infrastructure.Installers
{
    /// <summary>
    /// Installer for the level's player: its view and configs, the controllers, the tools in
    /// toolbelt order (hands, shovel, detector), the camera and focus volume, and the facade that
    /// registers the player.
    /// </summary>
    public class PlayerInstaller : MonoInstaller
    {
        [SerializeField] private PlayerView _playerView;
        [SerializeField] private PlayerConfigSO _playerConfig;
        [SerializeField] private MetalDetectorConfigSO _detectorConfig;
        [SerializeField] private ShovelConfigSO _shovelConfig;
        [SerializeField] private SoundData _whistleSound;
        [SerializeField] private CinemachineCamera _cinemachineCamera;
        [SerializeField] private Volume _focusVolume;

        public override void InstallBindings()
        {
            // The view and player config are bound without a check, unlike the optional fields
            // below, so the scene is expected to assign them.
            Container.BindInstance(_playerView).AsSingle();
            Container.BindInstance(_playerConfig).AsSingle();
            if (_detectorConfig != null)
                Container.BindInstance(_detectorConfig).AsSingle();
            if (_shovelConfig != null)
                Container.BindInstance(_shovelConfig).AsSingle();
            if (_whistleSound != null)
                Container.BindInstance(_whistleSound).WithId("WhistleSound");
            if (_cinemachineCamera != null)
                Container.BindInstance(_cinemachineCamera).AsSingle();
            if (_focusVolume != null)
                Container.BindInstance(_focusVolume).AsSingle();

            // Camera and volume services are bound even when their scene objects are missing; they
            // are resolved lazily, when something first needs them.
            Container.BindInterfacesTo<CinemachineCameraService>().AsSingle();
            Container.BindInterfacesTo<VolumeService>().AsSingle();
            Container.BindInterfacesTo<InventoryService>().AsSingle();

            Container.BindInterfacesTo<PlayerGroundChecker>().AsSingle();
            Container.BindInterfacesAndSelfTo<PlayerLookController>().AsSingle();
            Container.BindInterfacesTo<PlayerMovementController>().AsSingle();
            Container.BindInterfacesTo<PlayerHeadBobController>().AsSingle();
            Container.BindInterfacesAndSelfTo<PlayerInteractionController>().AsSingle();
            // The whistle subscribes to input in its constructor, so it is built with the scene.
            Container.BindInterfacesTo<PlayerWhistleController>().AsSingle().NonLazy();

            // All tools, the toolbelt controller and the facade are lazy singletons, built when
            // first injected into something the scene resolves.
            Container.BindInterfacesTo<HandsTool>().AsSingle();
            Container.BindInterfacesTo<ShovelTool>().AsSingle();
            Container.BindInterfacesAndSelfTo<MetalDetectorTool>().AsSingle();
            Container.BindInterfacesAndSelfTo<PlayerToolController>().AsSingle();

            Container.BindInterfacesTo<PlayerFacade>().AsSingle();
        }
    }
}
