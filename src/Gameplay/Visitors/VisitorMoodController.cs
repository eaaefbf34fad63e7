/*
 * Tracks one visitor's patience as a value that drains each tick and reports when it runs out.
 * Reset sets it to the maximum. TickPatience then drains it at the config's base rate, multiplied
 * up when litter lies nearby or when a player close by scans loudly with a metal detector. The
 * trash check is throttled to once every 1.5 seconds and cached between checks, while the detector
 * check runs on every tick.
 */
using UnityEngine;
using BeachChaos.Gameplay.Player;
using BeachChaos.Gameplay.Tools;
using BeachChaos.Gameplay.Loot;

namespace BeachChaos.Gameplay.Visitors
{
    public class VisitorMoodController
    {
        private readonly IPlayerRegistry _playerRegistry;

        private float _currentPatience;
        private float _trashCheckTimer;
        private bool _isTrashNearby;

        /// <summary>
        /// This buffer is static, so every instance shares these 8 slots. When more than 8
        /// colliders overlap, only the ones the physics query returns are examined.
        /// </summary>
        private static readonly Collider[] _nearbyTrashBuffer = new Collider[8];

        public float CurrentPatience => _currentPatience;
        public bool IsOutOfPatience => _currentPatience <= 0f;

        public VisitorMoodController(IPlayerRegistry playerRegistry)
        {
            _playerRegistry = playerRegistry;
        }

        public void Reset(float maxPatience)
        {
            _currentPatience = maxPatience;
            _trashCheckTimer = 0f;
            _isTrashNearby = false;
        }

        public bool TickPatience(Transform visitorTransform, VisitorConfigSO config, float deltaTime)
        {
            if (config == null) return false;

            // Until 1.5 seconds have accumulated after Reset, the cached trash flag stays false.
            _trashCheckTimer += deltaTime;
            if (_trashCheckTimer >= 1.5f)
            {
                _trashCheckTimer = 0f;
                _isTrashNearby = CheckNearbyTrash(visitorTransform);
            }

            float lossRate = config.BasePatienceLossPerSec;

            if (_isTrashNearby)
            {
                lossRate *= config.TrashNearbyPatienceLossMultiplier;
            }

            if (IsPlayerCloseWithDetector(visitorTransform))
            {
                lossRate *= config.MetalDetectorNearbyLossMultiplier;
            }

            // The multipliers stack: a base of 1 per second with trash x2 and a loud detector x3
            // drains 6 per second, or 3 over a 0.5 s frame. Unlike ReducePatience, this can push
            // patience below zero.
            _currentPatience -= lossRate * deltaTime;
            return _currentPatience <= 0f;
        }

        public void ReducePatience(float amount)
        {
            // Clamped at zero, so IsOutOfPatience turns true but this call never makes patience
            // negative.
            _currentPatience = Mathf.Max(0f, _currentPatience - amount);
        }

        private bool IsPlayerCloseWithDetector(Transform visitorTransform)
        {
            var playerFacade = _playerRegistry?.CurrentPlayer.CurrentValue;
            if (playerFacade?.View == null) return false;

            float dist = Vector3.Distance(visitorTransform.position, playerFacade.View.transform.position);
            // Only players strictly closer than 5 units count.
            if (dist >= 5f) return false;

            var tool = playerFacade.Tools?.ActiveTool?.CurrentValue as MetalDetectorTool;
            return tool != null && tool.IsScanning && tool.CurrentMode == DetectorMode.Loud;
        }

        private bool CheckNearbyTrash(Transform visitorTransform)
        {
            // Any collider within 4 units is checked. It counts as trash only if its own
            // GameObject has a LootItemView whose category is Junk, Recyclable or Hazard.
            int count = Physics.OverlapSphereNonAlloc(visitorTransform.position, 4.0f, _nearbyTrashBuffer);
            for (int i = 0; i < count; i++)
            {
                if (_nearbyTrashBuffer[i] != null &&
                    _nearbyTrashBuffer[i].TryGetComponent<LootItemView>(out var lootView))
                {
                    if (lootView.Data != null &&
                        (lootView.Data.Category == LootCategory.Junk ||
                         lootView.Data.Category == LootCategory.Recyclable ||
                         lootView.Data.Category == LootCategory.Hazard))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
