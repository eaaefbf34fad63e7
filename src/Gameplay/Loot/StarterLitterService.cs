/*
 * Scatters litter items on the beach at the start of each day, then drops single items along the
 * shoreline at random intervals until a daily cap is reached. The constructor builds the item pool
 * from the starter item. Initialize subscribes to the day/night cycle: a day start resets the
 * counters and spawns the morning batch, and a night start stops Tick from spawning. Every spawn
 * follows the same placement path: pick a random X/Z candidate, snap it to the NavMesh, drop it
 * onto Ground/Default geometry with a downward raycast, then lift it slightly and give it a random
 * yaw.
 */
using System;
using BeachChaos.Gameplay.DayNightCycle;
using BeachChaos.Gameplay.Player;
using BeachChaos.Gameplay.Player.Controllers;
using R3;
using UnityEngine;
using UnityEngine.AI;
using Zenject;

namespace BeachChaos.Gameplay.Loot
{
    public sealed class StarterLitterService : IInitializable, ITickable, IDisposable
    {
        private readonly IDayNightCycle _dayNightCycle;
        private readonly ILootSpawnerService _lootSpawner;
        private readonly IPlayerRegistry _playerRegistry;
        private readonly LootItemData _starterItem;
        /// <summary>
        /// Holds either the single starter item or nothing; GetRandomLoot draws from it uniformly.
        /// </summary>
        private LootItemData[] _lootPool;

        private readonly CompositeDisposable _disposables = new();
        private float _waveTimer = 0f;
        private float _nextWaveInterval = 25f;
        private bool _isDayActive = false;

        /// <summary>
        /// Morning items count toward this cap too, so a morning batch of 8 + 6 = 14 leaves room
        /// for at most 11 ambient shoreline drops that day.
        /// </summary>
        private const int MaxDailyAmbientSpawns = 25;
        private int _itemsSpawnedToday = 0;

        public StarterLitterService(
            IDayNightCycle dayNightCycle,
            ILootSpawnerService lootSpawner,
            IPlayerRegistry playerRegistry,
            LootItemData starterItem)
        {
            _dayNightCycle = dayNightCycle;
            _lootSpawner = lootSpawner;
            _playerRegistry = playerRegistry;
            _starterItem = starterItem;
            LoadLootPool();
        }

        private void LoadLootPool()
        {
            // _lootPool is still null during construction, so this always runs then. A null
            // starter item leaves an empty pool, and every spawn method then returns early.
            if (_lootPool == null || _lootPool.Length == 0)
            {
                _lootPool = _starterItem != null ? new[] { _starterItem } : Array.Empty<LootItemData>();
            }
        }

        public void Initialize()
        {
            // Night only clears the active flag. The per-day counters are reset on the next day
            // start.
            _dayNightCycle.OnDayStarted
                .Subscribe(_ => OnNewDayStarted())
                .AddTo(_disposables);

            _dayNightCycle.OnNightStarted
                .Subscribe(_ => _isDayActive = false)
                .AddTo(_disposables);
        }

        private void OnNewDayStarted()
        {
            _isDayActive = true;
            _itemsSpawnedToday = 0;
            _waveTimer = 0f;
            // The first ambient drop of a day comes 20–30 s after dawn. Later drops use the 22–35
            // s range set in Tick.
            _nextWaveInterval = UnityEngine.Random.Range(20f, 30f);

            SpawnMorningBeachFlotsam();
        }

        private void SpawnMorningBeachFlotsam()
        {
            // Each placement loop below only spawns when NavMesh sampling succeeds, so the actual
            // number spawned can be lower than the rolled count.
            if (_lootSpawner == null || _lootPool == null || _lootPool.Length == 0)
                return;

            // 1. 6-8 предметов прямо на песке (отступ от кромки воды Z ~ от -3.5 до 0.5)
            int sandItemsToSpawn = UnityEngine.Random.Range(6, 9);
            // The integer Random.Range excludes its upper bound, so this loop runs 6 to 8 times.
            for (int i = 0; i < sandItemsToSpawn; i++)
            {
                float targetX = UnityEngine.Random.Range(5f, 55f);
                float localZ = UnityEngine.Random.Range(-3.5f, 0.5f);
                Vector3 candidateXZ = new Vector3(targetX, 2.0f, localZ);

                // Searches up to 5 units from the candidate. If no NavMesh point is found, this
                // item is skipped and not counted.
                if (NavMesh.SamplePosition(candidateXZ, out var navHit, 5.0f, NavMesh.AllAreas))
                {
                    Vector3 spawnPos = navHit.position;
                    // The ray starts 3 units above the NavMesh point and reaches 8 units down,
                    // ignoring triggers. If it misses, the raw NavMesh position is kept.
                    if (Physics.Raycast(spawnPos + Vector3.up * 3f, Vector3.down, out var hit, 8f, LayerMask.GetMask("Ground", "Default"), QueryTriggerInteraction.Ignore))
                    {
                        spawnPos = hit.point;
                    }

                    var item = GetRandomLoot();
                    // The 0.15 lift keeps the item from sitting inside the ground surface.
                    _lootSpawner.Spawn(item, spawnPos + Vector3.up * 0.15f, Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0));
                    // Counted whatever Spawn returns, unlike the ambient drop, which counts only a
                    // non-null result.
                    _itemsSpawnedToday++;
                }
            }

            // 2. 4-6 предметов непосредственно вглубь водной глади (мелководье с Z ~ от 6 до 26)
            int waterItemsToSpawn = UnityEngine.Random.Range(4, 7);
            // Runs 4 to 6 times. It targets a narrower X band than the sand batch and Z values
            // further out.
            for (int i = 0; i < waterItemsToSpawn; i++)
            {
                float targetX = UnityEngine.Random.Range(10f, 45f);
                float localZ = UnityEngine.Random.Range(6f, 26f);
                Vector3 candidateXZ = new Vector3(targetX, 3.0f, localZ);

                if (NavMesh.SamplePosition(candidateXZ, out var navHit, 5.0f, NavMesh.AllAreas))
                {
                    Vector3 spawnPos = navHit.position;
                    if (Physics.Raycast(spawnPos + Vector3.up * 3f, Vector3.down, out var hit, 8f, LayerMask.GetMask("Ground", "Default"), QueryTriggerInteraction.Ignore))
                    {
                        spawnPos = hit.point;
                    }

                    var item = GetRandomLoot();
                    _lootSpawner.Spawn(item, spawnPos + Vector3.up * 0.15f, Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0));
                    _itemsSpawnedToday++;
                }
            }
        }

        public void Tick()
        {
            // Before the first day start and during night, no time accumulates, so the timer
            // always restarts from zero at dawn.
            if (!_isDayActive || _itemsSpawnedToday >= MaxDailyAmbientSpawns)
                return;

            _waveTimer += Time.deltaTime;
            if (_waveTimer >= _nextWaveInterval)
            {
                // Resetting to zero drops any overshoot. With a 25 s interval and a timer reaching
                // 25.02, the next wait starts from 0, not from 0.02.
                _waveTimer = 0f;
                _nextWaveInterval = UnityEngine.Random.Range(22f, 35f);
                SpawnSingleShorelineFlotsam();
            }
        }

        private void SpawnSingleShorelineFlotsam()
        {
            if (_lootSpawner == null || _lootPool == null || _lootPool.Length == 0)
                return;

            float targetX = UnityEngine.Random.Range(5f, 55f);
            // The Z range stays between -3.5 and -0.5, a narrower strip than the morning sand
            // batch (up to 0.5).
            float localZ = UnityEngine.Random.Range(-3.5f, -0.5f);
            Vector3 candidateXZ = new Vector3(targetX, 2.0f, localZ);

            if (NavMesh.SamplePosition(candidateXZ, out var navHit, 5.0f, NavMesh.AllAreas))
            {
                Vector3 spawnPos = navHit.position;
                if (Physics.Raycast(spawnPos + Vector3.up * 3f, Vector3.down, out var hit, 8f, LayerMask.GetMask("Ground", "Default"), QueryTriggerInteraction.Ignore))
                {
                    spawnPos = hit.point;
                }

                var item = GetRandomLoot();
                var spawned = _lootSpawner.Spawn(item, spawnPos + Vector3.up * 0.15f, Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0));
                // A failed spawn does not use up the daily cap, so the next wave can try again.
                if (spawned != null)
                {
                    _itemsSpawnedToday++;
                }
            }
        }

        private LootItemData GetRandomLoot()
        {
            if (_lootPool == null || _lootPool.Length == 0)
                return _starterItem;

            // The integer overload excludes Length, so the index is always valid.
            int index = UnityEngine.Random.Range(0, _lootPool.Length);
            return _lootPool[index];
        }

        public void Dispose()
        {
            // Ends both cycle subscriptions; after this, day and night changes no longer affect
            // spawning.
            _disposables.Dispose();
        }
    }
}
