/*
 * Spawns hidden dig spots around two configured beach zones while the day-night cycle reports day.
 * Initialize subscribes to day and night events that open the beach and reset the timer and
 * counter, or close it. Tick then accumulates frame time and, once per interval, tries one spot in
 * the dunes and one on the pier. Each position is snapped onto the NavMesh and then onto the
 * Ground layer before the spot is handed to IDigSpotService.
 */
using System;
using BeachChaos.Gameplay.DayNightCycle;
using BeachChaos.Gameplay.Detection;
using BeachChaos.Gameplay.Loot;
using R3;
using UnityEngine;
using UnityEngine.AI;
using Zenject;

namespace BeachChaos.Gameplay.Digging
{
    /// <summary>
    /// Spawns a few uncommon dig spots in the beach zones each day. Positions are snapped
    /// to the NavMesh so they are reachable.
    /// </summary>
    public sealed class BeachZoneSpawnerService : IInitializable, ITickable, IDisposable
    {
        private readonly BeachZoneConfigSO _config;
        private readonly IDigSpotService _digSpots;
        private readonly IDayNightCycle _cycle;

        /// <summary>
        /// Seconds since the last spawn attempt; the remainder after an interval is kept rather
        /// than reset.
        /// </summary>
        private float _elapsed;
        /// <summary>
        /// Counts spawn rounds, not spots, so one increment covers both zones; a zone whose attempt
        /// fails still uses up its share.
        /// </summary>
        private int _spawnedToday;
        /// <summary>
        /// False until the first OnDayStarted arrives, so nothing spawns before the cycle reports a
        /// day.
        /// </summary>
        private bool _beachOpen;
        private readonly CompositeDisposable _disposables = new();

        public BeachZoneSpawnerService(
            BeachZoneConfigSO config,
            IDigSpotService digSpots,
            IDayNightCycle cycle)
        {
            _config = config;
            _digSpots = digSpots;
            _cycle = cycle;
        }

        public void Initialize()
        {
            _cycle.OnDayStarted.Subscribe(_ =>
            {
                _beachOpen = true;
                _elapsed = 0f;
                _spawnedToday = 0;
            }).AddTo(_disposables);

            _cycle.OnNightStarted.Subscribe(_ => _beachOpen = false).AddTo(_disposables);
        }

        public void Tick()
        {
            if (!_beachOpen || _spawnedToday >= _config.SpawnsPerZonePerDay)
                return;

            _elapsed += Time.deltaTime;
            if (_elapsed < _config.SpawnInterval)
                return;

            // Subtracting keeps the overshoot: with an interval of 11 and _elapsed at 11.02, the
            // next interval starts at 0.02. At most one round runs per frame, however far _elapsed
            // has grown.
            _elapsed -= _config.SpawnInterval;
            _spawnedToday++;

            SpawnAt(_config.DunesCenter, _config.DunesLoot, 2);
            SpawnAt(_config.PierCenter, _config.PierLoot, 3);
        }

        private void SpawnAt(Vector3 center, LootItemData[] items, int tier)
        {
            if (items == null || items.Length == 0)
                return;

            // A random point on the XZ plane within SpawnRadius of the centre. The NavMesh sample
            // below then searches up to 3 units from it, and the attempt is dropped if nothing is
            // found.
            Vector2 offset = UnityEngine.Random.insideUnitCircle * _config.SpawnRadius;
            Vector3 candidate = center + new Vector3(offset.x, 0f, offset.y);

            if (!NavMesh.SamplePosition(candidate, out var hit, 3f, NavMesh.AllAreas))
                return;

            Vector3 spawnPos = hit.position;
            // Casts from 4 units above the NavMesh point over 9 units, so it reaches 5 units below
            // it. Only the Ground layer counts, and triggers are ignored; on a miss the NavMesh
            // height is kept.
            if (Physics.Raycast(spawnPos + Vector3.up * 4f, Vector3.down, out var ground, 9f,
                    LayerMask.GetMask("Ground"), QueryTriggerInteraction.Ignore))
            {
                spawnPos = ground.point;
            }

            var item = items[UnityEngine.Random.Range(0, items.Length)];
            if (item == null)
                return;

            var signal = item.Category == LootCategory.Valuable
                ? MetalSignalType.HighValue
                : MetalSignalType.LowValue;

            // Sunk 0.15 units below the surface. Valuable items get the HighValue signal and
            // everything else gets LowValue.
            _digSpots.SpawnHidden(spawnPos + Vector3.down * 0.15f, item, 1, signal, tier);
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
