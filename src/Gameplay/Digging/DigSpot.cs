using BeachChaos.Core.Pooling;
using BeachChaos.Gameplay.Detection;
using BeachChaos.Gameplay.Loot;
using BeachChaos.Services.Audio;
using UnityEngine;
using Zenject;

namespace BeachChaos.Gameplay.Digging
{
    /// <summary>
    /// Shovelable dig spot spawned on the beach.
    /// A player must have a shovel of sufficient tier to successfully dig it and retrieve the loot.
    /// </summary>
    [RequireComponent(typeof(Collider))]
    public class DigSpot : MonoBehaviour, IDiggable, IDetectable, IPoolable
    {
        /// <summary>
        /// Loot that sells for more than this always reads as a high-value signal, whatever signal
        /// was set.
        /// </summary>
        public const int GoldThreshold = 30;

        [Header("Digging Settings")]
        [SerializeField] private int _requiredTier = 1;
        [SerializeField] private LootItemData _buriedLoot;
        [SerializeField] private ProbeSoundType _probeSoundType = ProbeSoundType.Metallic;

        [Header("Audio & FX")]
        [SerializeField] private SoundData _digSuccessSound;
        [SerializeField] private SoundData _digFailSound;
        [SerializeField] private SoundData _probeSound;
        [SerializeField] private GameObject _sandDigFxPrefab;

        [Header("Detection Settings")]
        [SerializeField] private MetalSignalType _signalType = MetalSignalType.LowValue;
        [SerializeField] private int _depthTier = 1;

        private IAudioService _audioService;
        private IDigSpotService _digSpotService;
        private bool _isDugUp;

        public int RequiredTier => _requiredTier;
        public bool IsDugUp => _isDugUp;
        public LootItemData Reward => _buriedLoot;

        // IDetectable
        public Vector3 Position => transform.position;
        public MetalSignalType SignalType => (_buriedLoot != null && _buriedLoot.SellPrice > GoldThreshold)
            ? MetalSignalType.HighValue
            : _signalType;
        public int DepthTier => _depthTier;

        // Only spots still buried are reported, so dug-up spots and pooled spots go silent
        public bool IsDetectable => !_isDugUp && gameObject.activeInHierarchy;

        [Inject]
        public void Construct(IAudioService audioService, [InjectOptional] IDigSpotService digSpotService = null)
        {
            _audioService = audioService;
            _digSpotService = digSpotService;
        }
        private void Awake()
        {
            int interactableLayer = LayerMask.NameToLayer("Interactable");
            // When the project has no Interactable layer, NameToLayer returns -1 and the layer is
            // left as it is.
            if (interactableLayer != -1)
            {
                gameObject.layer = interactableLayer;
            }
        }

        /// <summary>
        /// Configure the dig spot with loot.
        /// </summary>
        public void Setup(LootItemData loot, int requiredTier, MetalSignalType signalType = MetalSignalType.LowValue, int depthTier = 1)
        {
            _buriedLoot = loot;
            _requiredTier = requiredTier;
            _signalType = signalType;
            _depthTier = depthTier;
            // Clears the dug flag so a reused pooled spot can be dug again.
            _isDugUp = false;
        }

        /// <summary>
        /// Attempts to dig this spot. Returns true if the required shovel tier is sufficient.
        /// Outputs the buried loot to reward if successful.
        /// </summary>
        public bool TryDig(int shovelTier, out LootItemData reward)
        {
            reward = null;

            if (_isDugUp)
                return false;

            // A shovel below the required tier plays the fail sound and leaves the spot diggable.
            if (shovelTier < _requiredTier)
            {
                if (_digFailSound != null && _audioService != null)
                    _audioService.PlaySfx(_digFailSound, 1f);

                return false;
            }

            // Marked dug before despawning, so any further TryDig returns false.
            _isDugUp = true;
            reward = _buriedLoot;

            // Play success audio
            if (_digSuccessSound != null && _audioService != null)
                _audioService.PlaySfx(_digSuccessSound, 1f);

            // Spawn digging dust FX at spot
            if (_sandDigFxPrefab != null)
            {
                Instantiate(_sandDigFxPrefab, transform.position, Quaternion.identity);
            }

            // Despawn via pool service, or simply deactivate if no service injected
            if (_digSpotService != null)
                _digSpotService.Despawn(this);
            else
                gameObject.SetActive(false);

            return true;
        }

        /// <summary>
        /// Returns the probing feedback type for this spot.
        /// </summary>
        public ProbeSoundType Probe(int shovelTier)
        {
            // A dug spot always probes as soft sand and plays no sound.
            if (_isDugUp)
                return ProbeSoundType.SoftSand;

            if (_probeSound != null && _audioService != null)
                _audioService.PlaySfx(_probeSound, 1f);

            return _probeSoundType;
        }

        public void OnSpawn()
        {
            _isDugUp = false;
            gameObject.SetActive(true);
        }

        public void OnDespawn()
        {
            // Marking the spot dug keeps pooled instances from being dug or detected.
            _isDugUp = true;
        }
    }
}
