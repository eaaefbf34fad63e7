/*
 * Poolable loot object that takes its look and collider from a LootItemData asset and moves itself
 * into the current player's inventory when interacted with. Awake and every OnSpawn resolve
 * component references not set in the inspector, then apply the asset's mesh, material, child
 * transform and collider, and turn off collisions with the player and registered visitors.
 * Interact adds one unit, plays a sound and shrinks the object. It then hands the object back
 * through the spawner service, or deactivates it when no spawner was injected. Throw gives the
 * body to physics, and a background loop freezes it once it settles; OnDespawn stops tweens and
 * freezes the body.
 */
using DG.Tweening;
using BeachChaos.Core.Pooling;
using BeachChaos.Gameplay.Detection;
using BeachChaos.Gameplay.Interaction;
using BeachChaos.Gameplay.Inventory;
using BeachChaos.Gameplay.Player;
using BeachChaos.Services.Audio;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace BeachChaos.Gameplay.Loot
{
    /// <summary>
    /// Вид предмета лута (подбираемого игроком).
    /// Источник: GDD §5.5, §7.2, Prefab_Catalog §12-§13.
    /// </summary>
    [RequireComponent(typeof(Collider))]
    public class LootItemView : MonoBehaviour, IInteractable, IPoolable, IDetectable
    {
        [SerializeField] private LootItemData? _data;

        [Header("Default Collider Settings")]
        [SerializeField] private Vector3 _defaultColliderCenter = new Vector3(0, 0.08f, 0);
        [SerializeField] private Vector3 _defaultColliderSize = new Vector3(0.35f, 0.35f, 0.35f);
        private static readonly Vector3 DefaultChildScale = new Vector3(100f, 100f, 100f);

        [Header("Fallback Visuals")]
        [SerializeField] private Mesh? _defaultMesh;
        [SerializeField] private Material? _defaultMaterial;
        [SerializeField] private SoundData? _defaultPickupSound;

        [Header("Physics")]
        [SerializeField] private Rigidbody? _rigidbody;
        [SerializeField] private Collider? _collider;
        [SerializeField] private BoxCollider? _boxCollider;

        [Header("Visual Child")]
        [SerializeField] private Transform? _visualRoot;
        [SerializeField] private MeshFilter? _meshFilter;
        [SerializeField] private MeshRenderer? _meshRenderer;

        [SerializeField] private MetalSignalType _signalType = MetalSignalType.LowValue;

        private IPlayerRegistry? _playerRegistry;
        private IAudioService _audioService = null!;
        private ILootSpawnerService? _spawnerService;
        private Visitors.IVisitorRegistry? _visitorRegistry;
        private Vector3 _initialScale;
        /// <summary>
        /// Set by a successful pickup, so a press during the shrink tween does not add the item
        /// again; OnSpawn clears it.
        /// </summary>
        private bool _isTaken;

        public Vector3 Position => transform.position;
        /// <summary>
        /// Any item priced above 50 reports HighValue whatever the serialized type is. For example,
        /// a SellPrice of 60 gives HighValue, while 50 gives _signalType.
        /// </summary>
        public MetalSignalType SignalType => _data != null && _data.SellPrice > 50 ? MetalSignalType.HighValue : _signalType;
        public int DepthTier => 0;
        /// <summary>
        /// A deactivated instance, such as one hidden after pickup, is not reported to detectors.
        /// </summary>
        public bool IsDetectable => gameObject.activeInHierarchy;
        public LootItemData? Data => _data;
        public string PromptText
        {
            get
            {
                if (_data == null) return "[E] Подобрать";
                // CanAddItem is used here only to pick the prompt text. With no current player or
                // inventory, the normal pickup text is shown.
                IInventoryService? inv = _playerRegistry?.CurrentPlayer.CurrentValue?.Inventory;
                if (inv != null && !inv.CanAddItem(_data))
                {
                    return $"[Карманы полны!] {_data.ItemName}";
                }
                return $"[E] Подобрать: {_data.ItemName}";
            }
        }

        public bool IsPromptAvailable => _data != null;

        [Inject]
        public void Construct(IPlayerRegistry playerRegistry, IAudioService audioService, [InjectOptional] ILootSpawnerService? spawnerService, [InjectOptional] Visitors.IVisitorRegistry? visitorRegistry = null)
        {
            _playerRegistry = playerRegistry;
            _audioService = audioService;
            _spawnerService = spawnerService;
            _visitorRegistry = visitorRegistry;
        }

        private void Awake()
        {
            EnsureComponents();
            // Captured before any tween runs, so OnSpawn and the no-spawner pickup path can
            // restore the scale after the shrink to zero.
            _initialScale = transform.localScale;
            ApplyVisuals();
            ApplyCollider();
            IgnoreCollisionsWithCharacters();
        }

        /// <summary>
        /// Fills each reference not assigned in the inspector from this object or its children. The
        /// visual root defaults to the MeshFilter's transform, and _collider prefers the
        /// BoxCollider over any other collider. Runs in Awake, and again from ApplyVisuals while a
        /// mesh reference is still missing.
        /// </summary>
        private void EnsureComponents()
        {
            if (_meshFilter == null)
            {
                _meshFilter = GetComponentInChildren<MeshFilter>(true);
            }

            if (_meshRenderer == null)
            {
                _meshRenderer = GetComponentInChildren<MeshRenderer>(true);
            }

            if (_visualRoot == null && _meshFilter != null)
            {
                _visualRoot = _meshFilter.transform;
            }

            if (_boxCollider == null)
            {
                _boxCollider = GetComponent<BoxCollider>();
            }

            if (_collider == null)
            {
                _collider = _boxCollider != null ? _boxCollider : GetComponent<Collider>();
            }

            if (_rigidbody == null)
            {
                _rigidbody = GetComponent<Rigidbody>();
            }

            // Автозахват дефолтных параметров коллайдера из префаба, если поля сброшены в нули
            if (_boxCollider != null && _defaultColliderSize == Vector3.zero)
            {
                _defaultColliderCenter = _boxCollider.center;
                _defaultColliderSize = _boxCollider.size;
            }
        }

        /// <summary>
        /// Called by the spawner after taking an instance from the pool, so the visuals and
        /// collider match the new asset.
        /// </summary>
        public void SetData(LootItemData data)
        {
            _data = data;
            ApplyVisuals();
            ApplyCollider();
        }

        /// <summary>
        /// Динамически применяет меш и материал из данных предмета на дочерний объект Visual (в Scene) или дефолтный из префаба.
        /// </summary>
        private void ApplyVisuals()
        {
            if (_meshFilter == null || _meshRenderer == null)
            {
                EnsureComponents();
            }

            if (_meshFilter == null || _meshRenderer == null)
            {
                return;
            }

            // The asset's mesh and material take priority, then the prefab fallbacks. If both are
            // null, the mesh or material already on the renderer stays.
            Mesh? targetMesh = _data != null && _data.WorldMesh != null ? _data.WorldMesh : _defaultMesh;
            Material? targetMat = _data != null && _data.WorldMaterial != null ? _data.WorldMaterial : _defaultMaterial;

            if (targetMesh != null)
            {
                _meshFilter.sharedMesh = targetMesh;
            }
            if (targetMat != null)
            {
                _meshRenderer.sharedMaterial = targetMat;
            }

            if (_visualRoot != null)
            {
                // A zero scale falls back to 100 on each axis and a zero rotation to identity. The
                // offset is applied even when zero, and with no asset assigned all three are
                // reset.
                Vector3 targetScale = _data != null && _data.VisualScale != Vector3.zero
                    ? _data.VisualScale
                    : DefaultChildScale;

                _visualRoot.localScale = targetScale;
                _visualRoot.localPosition = _data != null ? _data.VisualOffset : Vector3.zero;
                _visualRoot.localRotation = _data != null && _data.VisualRotation != Vector3.zero
                    ? Quaternion.Euler(_data.VisualRotation)
                    : Quaternion.identity;
            }
        }

        private void ApplyCollider()
        {
            if (_boxCollider == null)
            {
                _boxCollider = GetComponent<BoxCollider>();
                if (_collider == null)
                {
                    _collider = _boxCollider != null ? _boxCollider : GetComponent<Collider>();
                }
            }

            if (_boxCollider == null)
            {
                return;
            }

            // Применяем кастомный коллайдер из SO только если он явно включен или размер пользовательский,
            // в противном случае используем запеченный в префаб_NT_LootItem размер!
            if (_data != null)
            {
                // The asset overrides the collider when CustomCollider is on, or when its size is
                // nonzero and differs from the captured default. For example, a data size of 0.5
                // per axis against a default of 0.35 uses the data's center and size. A data size
                // of 0.35 keeps the default center too, even if ColliderCenter differs.
                if (_data.CustomCollider || (_data.ColliderSize != Vector3.zero && _data.ColliderSize != _defaultColliderSize))
                {
                    _boxCollider.center = _data.ColliderCenter;
                    _boxCollider.size = _data.ColliderSize;
                    return;
                }
            }

            // Если данных нет или стандартные, применяем дефолтный/запеченный коллайдер из префаба
            _boxCollider.center = _defaultColliderCenter != Vector3.zero ? _defaultColliderCenter : new Vector3(0, 0.08f, 0);
            _boxCollider.size = _defaultColliderSize != Vector3.zero ? _defaultColliderSize : new Vector3(0.35f, 0.35f, 0.35f);
        }

        public void Interact()
        {
            if (_data == null || _isTaken) return;
            IInventoryService? inventory = _playerRegistry?.CurrentPlayer.CurrentValue?.Inventory;
            if (inventory == null) return;

            // Only a successful add of one unit marks the item as taken. A full inventory gets the
            // punch-scale feedback in the else branch instead.
            if (inventory.TryAddItem(_data, 1))
            {
                _isTaken = true;
                // Добиваем дефолтный звук, если в SO не назначен (защита от AAssets отсутствия в Сцене)
                if (_defaultPickupSound == null)
                {
                    // The loaded sound is kept in the field, so Resources is queried at most once
                    // per instance unless the load returns null.
                    _defaultPickupSound = Resources.Load<SoundData>("Sound/SoundData_Pickup");
                }

                SoundData? soundToPlay = _data.PickupSound != null ? _data.PickupSound : _defaultPickupSound;
                if (soundToPlay != null && _audioService != null)
                {
                    _audioService.PlaySfx(soundToPlay);
                }

                // Kills any tween still running, such as a punch from an earlier failed pickup, so
                // it does not overlap the shrink.
                transform.DOKill();
                transform.DOScale(0f, 0.2f).SetEase(Ease.InBack).OnComplete(() =>
                {
                    // With a spawner, the pool takes the object back and OnSpawn later restores
                    // its scale and flag. Without one, the object is hidden and reset right here.
                    if (_spawnerService != null)
                    {
                        _spawnerService.Despawn(this);
                    }
                    else
                    {
                        gameObject.SetActive(false);
                        transform.localScale = _initialScale;
                        _isTaken = false;
                    }
                });
            }
            else
            {
                transform.DOKill();
                transform.DOPunchScale(Vector3.one * 0.2f, 0.3f, 10, 1f);
            }
        }

        public Rigidbody? Rigidbody => _rigidbody;
        /// <summary>
        /// Falls back to the BoxCollider when the general collider reference is unset.
        /// </summary>
        public Collider? Collider => _collider != null ? _collider : _boxCollider;


        public void Throw(Vector3 velocity, Vector3 angularVelocity)
        {
            if (_rigidbody == null)
            {
                _rigidbody = GetComponent<Rigidbody>();
            }
            if (_rigidbody != null)
            {
                _rigidbody.isKinematic = false;
                _rigidbody.linearVelocity = velocity;
                _rigidbody.angularVelocity = angularVelocity;

                // По истечении 1.5с — даём подождать 4с на приземление (fallback), затем
                // замораживаем. UniTask CancellationToken автоматически отменяется при Destroy.
                SettleAfterPhysicsAsync().Forget();
            }
        }

        /// <summary>
        /// Gives the throw its head start, then checks once per FixedUpdate. The body becomes
        /// kinematic as soon as its squared speed drops below 0.05 (about 0.22 units per second),
        /// or when the countdown, reduced by fixedDeltaTime each step, runs out. The loop stops
        /// early without changes if the body was already made kinematic elsewhere, for example by
        /// OnDespawn.
        /// </summary>
        private async UniTaskVoid SettleAfterPhysicsAsync()
        {
            try
            {
                await UniTask.Delay(
                    System.TimeSpan.FromSeconds(1.5),
                    cancellationToken: destroyCancellationToken);

                float timeout = 4.0f;
                while (timeout > 0f)
                {
                    if (_rigidbody == null || _rigidbody.isKinematic) return;
                    if (_rigidbody.linearVelocity.sqrMagnitude < 0.05f)
                    {
                        _rigidbody.isKinematic = true;
                        return;
                    }

                    await UniTask.Yield(
                        PlayerLoopTiming.FixedUpdate,
                        destroyCancellationToken);
                    timeout -= Time.fixedDeltaTime;
                }

                if (_rigidbody != null) _rigidbody.isKinematic = true;
            }
            catch (System.OperationCanceledException)
            {
                // Ожидаемая отмена при Destroy — silent.
            }
        }

        /// <summary>
        /// Physics.IgnoreCollision pairs only the colliders that exist when it is called. A player
        /// or visitor that appears later is not covered until this method runs again, as it does
        /// from Awake and OnSpawn.
        /// </summary>
        public void IgnoreCollisionsWithCharacters()
        {
            if (_collider == null)
            {
                _collider = _boxCollider != null ? _boxCollider : GetComponent<Collider>();
            }
            if (_collider == null) return;

            // 1. Ignore player collider
            IPlayerFacade? player = _playerRegistry?.CurrentPlayer.CurrentValue;
            if (player?.View?.CapsuleCollider != null)
            {
                Physics.IgnoreCollision(_collider, player.View.CapsuleCollider, true);
            }

            // 2. Ignore active visitors colliders
            if (_visitorRegistry != null)
            {
                foreach (Visitors.VisitorBrain visitor in _visitorRegistry.ActiveVisitors)
                {
                    if (visitor != null && visitor.Collider != null)
                    {
                        Physics.IgnoreCollision(_collider, visitor.Collider, true);
                    }
                }
            }
        }

        /// <summary>
        /// Undoes what the previous use left behind: the scale shrunk to zero by the pickup tween,
        /// the taken flag, and the kinematic body from OnDespawn. It then re-applies the current
        /// asset and the collision ignores.
        /// </summary>
        public void OnSpawn()
        {
            transform.localScale = _initialScale;
            _isTaken = false;
            if (_rigidbody != null)
            {
                _rigidbody.isKinematic = false;
                _rigidbody.linearVelocity = Vector3.zero;
                _rigidbody.angularVelocity = Vector3.zero;
            }

            ApplyVisuals();
            ApplyCollider();
            IgnoreCollisionsWithCharacters();
        }

        /// <summary>
        /// Velocities are cleared only while the body is still dynamic, and then it is frozen as
        /// kinematic. The frozen state also makes a still-running settle loop exit at its next
        /// check.
        /// </summary>
        public void OnDespawn()
        {
            transform.DOKill();
            if (_rigidbody != null)
            {
                if (!_rigidbody.isKinematic)
                {
                    _rigidbody.linearVelocity = Vector3.zero;
                    _rigidbody.angularVelocity = Vector3.zero;
                }
                _rigidbody.isKinematic = true;
            }
        }

    }
}
