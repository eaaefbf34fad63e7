/*
 * Hands out pooled dig spots of two kinds, mounds and hidden spots, each from its own pool built
 * in Initialize from the optional spawner config. Instances are created through the Zenject
 * container and parented under a generated pool root. On each spawn they are positioned and set up
 * with loot, required tier, signal and depth. Without a config or a prefab, the matching pool
 * stays null and its spawn method returns null. Dispose returns all spots and destroys the root.
 */
using UnityEngine;
using Zenject;
using BeachChaos.Core.Pooling;
using BeachChaos.Gameplay.Detection;
using BeachChaos.Gameplay.Loot;

namespace BeachChaos.Gameplay.Digging
{
    public class DigSpotSpawnerService : IDigSpotService, IInitializable, System.IDisposable
    {
        private readonly DiContainer _container;
        private readonly DigSpotSpawnerConfigSO _config;

        private SimplePool<DigSpot> _moundPool;
        private SimplePool<DigSpot> _hiddenPool;
        private Transform _poolRoot;

        public DigSpotSpawnerService(DiContainer container, [InjectOptional] DigSpotSpawnerConfigSO config)
        {
            _container = container;
            _config = config;
        }

        public void Initialize()
        {
            if (_config == null) return;

            var rootGo = new GameObject("[DigSpot_Pool]");
            _poolRoot = rootGo.transform;

            // Соберем пулы.
            if (_config.MoundPrefab != null)
            {
                _moundPool = new SimplePool<DigSpot>(() => 
                {
                    // InstantiatePrefabForComponent lets Zenject inject the new instance's
                    // dependencies before it enters the pool.
                    return _container.InstantiatePrefabForComponent<DigSpot>(_config.MoundPrefab, _poolRoot);
                }, _poolRoot, _config.PrewarmCount);
            }

            if (_config.HiddenPrefab != null)
            {
                _hiddenPool = new SimplePool<DigSpot>(() =>
                {
                    return _container.InstantiatePrefabForComponent<DigSpot>(_config.HiddenPrefab, _poolRoot);
                }, _poolRoot, _config.PrewarmCount);
            }
        }

        public DigSpot SpawnMound(Vector3 position, LootItemData loot, int requiredTier = 1, MetalSignalType signal = MetalSignalType.LowValue)
        {
            if (_moundPool == null) return null;

            var spot = _moundPool.Get();
            spot.transform.position = position;
            // Mounds always get depth tier 1; only hidden spots take a depth from the caller.
            spot.Setup(loot, requiredTier, signal, 1);
            return spot;
        }

        public DigSpot SpawnHidden(Vector3 position, LootItemData loot, int requiredTier = 1, MetalSignalType signal = MetalSignalType.LowValue, int depthTier = 1)
        {
            if (_hiddenPool == null) return null;

            var spot = _hiddenPool.Get();
            spot.transform.position = position;
            spot.Setup(loot, requiredTier, signal, depthTier);
            return spot;
        }

        public void Despawn(DigSpot spot)
        {
            // Null spots are ignored.
            if (spot == null) return;

            if (_moundPool != null)
                _moundPool.Release(spot);
            if (_hiddenPool != null)
                _hiddenPool.Release(spot);
        }

        public void DespawnAll()
        {
            _moundPool?.ReleaseAll();
            _hiddenPool?.ReleaseAll();
        }

        public void Dispose()
        {
            DespawnAll();
            // Destroying the root also destroys any instance still parented under it.
            if (_poolRoot != null)
                Object.Destroy(_poolRoot.gameObject);
        }
    }
}
