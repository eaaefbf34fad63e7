using BeachChaos.Gameplay.Player.Controllers;
using BeachChaos.Services.VolumeEffects;
using BeachChaos.Services.Camera;

namespace BeachChaos.Gameplay.Tools
{
    /// <summary>
    /// Default hands tool - handles primary click action on interactive objects,
    /// secondary focus action (zoom / DOF), always tier 1.
    /// </summary>
    public class HandsTool : ITool
    {
        private readonly PlayerInteractionController _interactionController;
        private readonly ICameraService _cameraService;
        private readonly IVolumeService _volumeService;

        public ToolType Type => ToolType.Hands;
        /// <summary>
        /// Hands have a single tier, so Upgrade leaves the tier unchanged.
        /// </summary>
        public int CurrentTier => 1;
        public float MoveSpeedMultiplier => 1f;

        public HandsTool(PlayerInteractionController interactionController, ICameraService cameraService, IVolumeService volumeService)
        {
            _interactionController = interactionController;
            _cameraService = cameraService;
            _volumeService = volumeService;
        }

        /// <summary>
        /// Кликаем по предмету, если есть цель
        /// </summary>
        public void PrimaryDown()
        {
            var target = _interactionController.CurrentTarget.CurrentValue;
            // Without a current target the click does nothing.
            target?.Interact();
        }

        public void PrimaryUp()
        {
            
        }

        /// <summary>
        /// Включить микро-зум/фокус, дефокус
        /// </summary>
        public void SecondaryDown()
        {
            // Camera zoom and volume depth-of-field are switched together and must stay paired on
            // release.
            _cameraService.SetFocus(true);
            _volumeService.SetFocus(true);
        }

        public void SecondaryUp()
        {
            _cameraService.SetFocus(false);
            _volumeService.SetFocus(false);
        }

        public void Equip()
        {
            
        }

        /// <summary>
        /// Также отключаем фокус при любой смене инструмента
        /// </summary>
        public void Unequip()
        {
            // Releases focus even if the secondary button is still held, so switching tools never
            // leaves the zoom stuck on.
            _cameraService.SetFocus(false);
            _volumeService.SetFocus(false);
        }

        public void Upgrade()
        {
            
        }
    }
}
