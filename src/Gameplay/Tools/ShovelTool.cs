/*
 * Shovel tool: the primary action digs and the secondary action probes whatever a sphere cast from
 * the camera hits first. Digging has a cooldown divided by the tier and is skipped when the reward
 * would not fit in the inventory. Only targets within the metal detector's tier can be dug or
 * probed, which ties the shovel to MetalDetectorTool's progress. A miss plays a fallback sand
 * sound, and both actions shake the camera.
 */
using BeachChaos.Gameplay.Detection;
using BeachChaos.Gameplay.Digging;
using BeachChaos.Gameplay.Inventory;
using BeachChaos.Gameplay.Loot;
using BeachChaos.Gameplay.Player;
using BeachChaos.Services.Audio;
using BeachChaos.Services.Camera;
using UnityEngine;
using Zenject;

namespace BeachChaos.Gameplay.Tools
{
    public class ShovelTool : ITool
    {
        private readonly PlayerView _playerView;
        private readonly PlayerConfigSO _playerConfig;
        private readonly ShovelConfigSO _shovelConfig;
        private readonly IInventoryService _inventory;
        private readonly IAudioService _audioService;
        private readonly MetalDetectorTool _detector;
        private readonly ICameraService _cameraService;

        /// <summary>
        /// Starts at 1 with no upper cap. It divides the cooldown and is passed to TryDig and
        /// Probe.
        /// </summary>
        private int _currentTier = 1;
        private float _lastDigTime;

        public ToolType Type => ToolType.Shovel;
        public int CurrentTier => _currentTier;
        /// <summary>
        /// Tier 1 or below uses Tier1SpeedMultiplier and higher tiers use Tier2SpeedMultiplier;
        /// without a config it is 0.85.
        /// </summary>
        public float MoveSpeedMultiplier => _shovelConfig != null ? (_currentTier <= 1 ? _shovelConfig.Tier1SpeedMultiplier : _shovelConfig.Tier2SpeedMultiplier) : 0.85f;

        public ShovelTool(
            PlayerView playerView,
            PlayerConfigSO playerConfig,
            [InjectOptional] ShovelConfigSO shovelConfig,
            IInventoryService inventory,
            IAudioService audioService,
            MetalDetectorTool detector,
            [InjectOptional] ICameraService cameraService = null)
        {
            _playerView = playerView;
            _playerConfig = playerConfig;
            _shovelConfig = shovelConfig;
            _inventory = inventory;
            _audioService = audioService;
            _detector = detector;
            _cameraService = cameraService;
        }

        public void PrimaryDown()
        {
            float baseCooldown = _shovelConfig != null ? _shovelConfig.DigCooldown : 0.6f;
            // Example: 0.6 s at tier 2 gives 0.3 s, and at tier 3 gives 0.2 s.
            float effectiveCooldown = baseCooldown / _currentTier;

            if (Time.time - _lastDigTime < effectiveCooldown)
                return;

            // The timestamp is set before the target search, so misses and blocked digs also use
            // up the cooldown.
            _lastDigTime = Time.time;

            // Пытаемся выкопать предмет
            if (TryGetDigTarget(out var diggable))
            {
                // Проверяем вместимость рюкзака перед копанием
                if (diggable.Reward != null && !_inventory.CanAddItem(diggable.Reward, 1))
                {
                    // A full backpack cancels the dig before TryDig runs and skips the camera
                    // shake. A target with a null Reward is dug anyway.
                    return;
                }

                // Passes the tier so the target decides whether it yields; a null result adds
                // nothing to the inventory.
                if (diggable.TryDig(_currentTier, out var resultItem))
                {
                    if (resultItem != null)
                    {
                        _inventory.TryAddItem(resultItem, 1);
                    }
                }
            }
            else
            {
                // Промах мимо зарытого объекта, удар лопатой разгребает песок
                var fallback = _shovelConfig != null ? _shovelConfig.DefaultDigSound : null;
                if (fallback != null && _audioService != null) _audioService.PlaySfx(fallback, 1.0f);
            }
            // Shakes on a hit or a miss, but not after the full-backpack return above.
            _cameraService?.Shake(0.08f, 0.18f);
        }

        public void PrimaryUp()
        {
            // Нет долгого нажатия
        }

        public void SecondaryDown()
        {
            // Зондирование ПКМ
            if (TryGetDigTarget(out var diggable))
            {
                // The probe result is only logged here.
                var probeType = diggable.Probe(_currentTier);
                Debug.Log($"[Shovel Probe] Зондирование: {probeType}");
            }
            else
            {
                var fallback = _shovelConfig != null ? _shovelConfig.DefaultProbeSound : null;
                if (fallback != null && _audioService != null) _audioService.PlaySfx(fallback, 1.0f);
            }
            // A lighter, shorter shake than the dig shake.
            _cameraService?.Shake(0.04f, 0.12f);
        }

        public void SecondaryUp()
        {
        }

        public void Equip()
        {
        }

        public void Unequip()
        {
        }

        public void Upgrade()
        {
            // No cap, unlike the detector's limit of 4.
            _currentTier++;
        }

        private bool TryGetDigTarget(out IDiggable diggable)
        {
            diggable = null;
            var cameraTransform = _playerView.CameraRoot;
            // Returns false without a camera root, so both actions behave like a miss.
            if (cameraTransform == null) return false;

            float radius = _shovelConfig != null ? _shovelConfig.SphereCastRadius : 0.35f;

            // Only the first collider hit counts. It is cast along the camera's forward up to
            // MaxInteractionDistance on the interactable layers.
            if (Physics.SphereCast(
                cameraTransform.position,
                radius,
                cameraTransform.forward,
                out var hit,
                _playerConfig.MaxInteractionDistance,
                _playerConfig.InteractableLayers))
            {
                if (!hit.collider.TryGetComponent(out diggable))
                {
                    // A non-diggable first hit blocks anything behind it.
                    return false;
                }

                // Ограничение: копать можно только тот предмет, глубина которого
                // меньше или равна уровню детектора.
                if (diggable is IDetectable detectable && detectable.DepthTier > _detector.CurrentTier)
                {
                    return false;
                }

                return true;
            }

            return false;
        }
    }
}
