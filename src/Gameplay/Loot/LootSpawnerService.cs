/*
 * Keeps a pool of LootItemView instances under a scene root object and hands them out positioned
 * and loaded with a given loot asset. Initialize creates the root and a SimplePool prewarmed with
 * the config's PrewarmCount, or 15 when no config is bound. Spawn calls Initialize itself if the
 * pool is missing. Instances come from the configured prefab through the DI container, or from a
 * fallback object built in code. Dispose destroys the root together with everything still parented
 * under it.
 */
using System;
using BeachChaos.Core.Pooling;
using Zenject;
using UnityEngine;

namespace BeachChaos.Gameplay.Loot
{
    /// <summary>
    /// Сервис спавна (пулирования) предметов лута.
    /// Источник: Prefab_Catalog §13.2.
    /// </summary>
    public class LootSpawnerService : ILootSpawnerService, IInitializable, IDisposable
    {
        private readonly DiContainer _container;
        /// <summary>
        /// Optional binding. When it is null, the default prewarm count and the code-built fallback
        /// item are used.
        /// </summary>
        private readonly LootSpawnerConfigSO? _config;
        private SimplePool<LootItemView>? _pool;
        private Transform? _poolRoot;

        public LootSpawnerService(DiContainer container, [InjectOptional] LootSpawnerConfigSO? config)
        {
            _container = container;
            _config = config;
        }

        public void Initialize()
        {
            // Both null checks turn a second call into a no-op, for example when Spawn has already
            // initialized before Zenject calls Initialize.
            if (_poolRoot == null)
            {
                GameObject rootGO = new GameObject("[LootItem_Pool]");
                _poolRoot = rootGO.transform;
            }

            if (_pool == null)
            {
                int prewarm = _config != null ? _config.PrewarmCount : 15;
                _pool = new SimplePool<LootItemView>(CreateItemInstance, _poolRoot, prewarm);
            }
        }

        private LootItemView CreateItemInstance()
        {
            if (_config != null && _config.LootItemPrefab != null)
            {
                // Instantiating through the container injects the new LootItemView, so its
                // Construct receives the registry, audio service and this spawner.
                return _container.InstantiatePrefabForComponent<LootItemView>(_config.LootItemPrefab, _poolRoot);
            }

            // Фолбэк: создаем визуальный объект предмета, если префаб не назначен
            GameObject itemGO = new GameObject("PF_LootItem_Fallback");
            // NameToLayer returns -1 when no layer has that name, and the object then keeps the
            // default layer.
            int interactableLayer = LayerMask.NameToLayer("Interactable");
            if (interactableLayer != -1)
            {
                itemGO.layer = interactableLayer;
            }
            // Обязательно привязываем к рабочей сцене перед деактивацией в пуле,
            // чтобы корневой трансформ пула не оказался на уровне DontDestroyOnLoad.
            itemGO.transform.SetParent(_poolRoot, false);

            GameObject visualGO = new GameObject("Visual");
            visualGO.transform.SetParent(itemGO.transform, false);
            // Scale 100 matches the default visual scale that LootItemView applies when an asset's
            // VisualScale is zero.
            visualGO.transform.localScale = new Vector3(100, 100, 100);
            MeshFilter meshFilter = visualGO.AddComponent<MeshFilter>();
            // A temporary primitive supplies the built-in cube mesh. Only its shared mesh is kept,
            // and the primitive is destroyed.
            GameObject cubeTemp = GameObject.CreatePrimitive(PrimitiveType.Cube);
            meshFilter.sharedMesh = cubeTemp.GetComponent<MeshFilter>().sharedMesh;
            UnityEngine.Object.Destroy(cubeTemp);
            visualGO.AddComponent<MeshRenderer>();

            BoxCollider col = itemGO.AddComponent<BoxCollider>();
            col.isTrigger = false;
            col.size = new Vector3(0.35f, 0.35f, 0.35f);
            col.center = new Vector3(0, 0.08f, 0);

            Rigidbody rb = itemGO.AddComponent<Rigidbody>();
            rb.mass = 0.5f;
            rb.linearDamping = 0.8f;
            rb.angularDamping = 0.8f;
            rb.interpolation = RigidbodyInterpolation.Interpolate;

            // The view's EnsureComponents then finds the MeshFilter, BoxCollider and Rigidbody
            // created above, because none are assigned in an inspector.
            return _container.InstantiateComponent<LootItemView>(itemGO);
        }

        public LootItemView? Spawn(LootItemData data, Vector3 position, Quaternion rotation)
        {
            // Returns null for a null asset or when the pool hands back nothing, so callers must
            // check the result.
            if (data == null) return null;
            if (_pool == null)
            {
                Initialize();
            }

            LootItemView item = _pool!.Get();
            if (item != null)
            {
                item.transform.SetPositionAndRotation(position, rotation);
                item.SetData(data);
                return item;
            }
            return null;
        }

        public void Despawn(LootItemView item)
        {
            // With no pool, the item is destroyed instead of being returned.
            if (item == null) return;
            if (_pool != null)
            {
                _pool.Release(item);
            }
            else
            {
                UnityEngine.Object.Destroy(item.gameObject);
            }
        }

        public void Dispose()
        {
            if (_poolRoot != null)
            {
                UnityEngine.Object.Destroy(_poolRoot.gameObject);
            }
        }
    }
}
