/*
 * Moves a VFX Graph sand emitter over the ground near a target, offset downwind, and pushes wind,
 * gust, colour and spawn-rate values into the graph each frame. Because of ExecuteAlways, this
 * also runs in the editor. Awake and OnEnable cache the VFX component and the active terrain, and
 * Start snaps the emitter to the ground once. Each Update then picks a target, moves the emitter
 * and updates the wind.
 */
using BeachChaos.Gameplay.Player;
using UnityEngine;
using UnityEngine.VFX;
using Zenject;

namespace BeachChaos.Gameplay.Environment
{
    /// <summary>
    /// In edit mode, Construct is normally not called, so the registry stays null and the camera
    /// fallback is used. UpdatePosition then places the emitter directly instead of smoothing.
    /// </summary>
    [ExecuteAlways]
    public class BlowingSandController : MonoBehaviour
    {
        [Header("Target Tracking")]
        [Tooltip("Объект, за которым следует эффект (обычно игрок или камера)")]
        [SerializeField] private Transform _targetToFollow;
        [Tooltip("Высота центра эмиттера над поверхностью рельефа")]
        [SerializeField] private float _heightAboveGround = 0.08f;
        [Tooltip("Плавность следования за игроком")]
        [SerializeField] private float _followSmoothness = 6.0f;
        [Tooltip("Смещение зоны ветра вперед по направлению ветра (чтобы песчинки летели перед игроком)")]
        [SerializeField] private float _forwardLeadDistance = 4.0f;

        [Header("Wind Dynamics")]
        [Tooltip("Базовое направление ветра")]
        [SerializeField] private Vector3 _windDirection = new Vector3(1f, 0f, 0.35f);
        [Tooltip("Базовая скорость ветра (м/с)")]
        [SerializeField] private float _baseWindSpeed = 4.5f;
        [Tooltip("Добавочная скорость при порыве ветра")]
        [SerializeField] private float _gustAddedSpeed = 3.0f;
        [Tooltip("Частота порывов ветра")]
        [SerializeField] private float _gustFrequency = 0.25f;

        [Header("Appearance & Tints")]
        [Tooltip("Цвет песчаных шлейфов/змеек")]
        [SerializeField] private Color _sandWispColor = new Color(0.88f, 0.74f, 0.52f, 0.32f);
        [Tooltip("Цвет и яркость искрящихся песчинок на солнце (HDR)")]
        [ColorUsage(true, true)]
        [SerializeField] private Color _glintGrainColor = new Color(1.0f, 0.95f, 0.82f, 0.9f);
        [Tooltip("Общий множитель интенсивности спавна")]
        [Range(0.1f, 5.0f)]
        [SerializeField] private float _spawnIntensity = 1.0f;

        [Header("Visual Effect Graph")]
        [SerializeField] private VisualEffect _vfx;

        // Cached property IDs for the runtime SetVector3/SetFloat/SetVector4 calls
        private static readonly int WindDirectionProp = Shader.PropertyToID("WindDirection");
        private static readonly int WindVelocityProp = Shader.PropertyToID("WindVelocity");
        private static readonly int WindSpeedProp = Shader.PropertyToID("WindSpeed");
        private static readonly int GustIntensityProp = Shader.PropertyToID("GustIntensity");
        private static readonly int SandColorProp = Shader.PropertyToID("SandColor");
        private static readonly int GlintColorProp = Shader.PropertyToID("GlintColor");
        private static readonly int SpawnRateMultiplierProp = Shader.PropertyToID("SpawnRateMultiplier");

        /// <summary>
        /// Re-read from Terrain.activeTerrain wherever it is still null, so a terrain that loads
        /// later is picked up.
        /// </summary>
        private Terrain _activeTerrain;
        private IPlayerRegistry _playerRegistry;
        /// <summary>
        /// True while the target is the main camera taken as a fallback, so a player registered
        /// later replaces it.
        /// </summary>
        private bool _isCameraFallback;
        
        private void Awake()
        {
            EnsureVfx();
            _activeTerrain = Terrain.activeTerrain;
        }

        /// <summary>
        /// Runs again after each disable and enable, refreshing the cached terrain, which Awake
        /// alone would not.
        /// </summary>
        private void OnEnable()
        {
            EnsureVfx();
            _activeTerrain = Terrain.activeTerrain;
        }

        /// <summary>
        /// Starting at the target's ground height means the first Lerp frames move from near the
        /// target rather than from where the object was placed.
        /// </summary>
        private void Start()
        {
            EnsureVfx();
            EnsureTarget();
            SnapToGround();
        }

        private void Update()
        {
            // Runs every frame until the player is the target, since the player may register
            // after Start.
            EnsureTarget();
            UpdatePosition();
            UpdateWindDynamics();
        }

        private void EnsureVfx()
        {
            if (_vfx == null)
            {
                _vfx = GetComponent<VisualEffect>();
            }
        }

        [Inject]
        public void Construct(IPlayerRegistry playerRegistry)
        {
            _playerRegistry = playerRegistry;
        }

        /// <summary>
        /// Returns early once a non-camera target is set. Keeps retrying while the target is null
        /// or only the camera fallback.
        /// </summary>
        private void EnsureTarget()
        {
            if (_targetToFollow != null && !_isCameraFallback) return;

            // Prefers the registered player's view and falls back to the main camera until a
            // player registers; an assigned target is never replaced.
            var currentPlayer = _playerRegistry?.CurrentPlayer.CurrentValue;
            if (currentPlayer?.View != null)
            {
                _targetToFollow = currentPlayer.View.transform;
                _isCameraFallback = false;
                return;
            }

            // The camera is taken only when there is no target at all, so an existing fallback is
            // kept until a player view appears.
            if (_targetToFollow == null && Camera.main != null)
            {
                _targetToFollow = Camera.main.transform;
                _isCameraFallback = true;
            }
        }

        private void UpdatePosition()
        {
            if (_targetToFollow == null) return;

            Vector3 desiredPos = _targetToFollow.position;
            
            // Add forward lead offset so the particles spawn closer to where the character is heading
            Vector3 flatDir = _windDirection.sqrMagnitude > 0.001f ? _windDirection.normalized : Vector3.right;
            // With the default direction (1, 0, 0.35), which normalizes to about (0.944, 0,
            // 0.330), a lead of 4 moves the point about 3.78 on X and 1.32 on Z.
            desiredPos += flatDir * _forwardLeadDistance;

            // Sample ground terrain height
            if (_activeTerrain == null) _activeTerrain = Terrain.activeTerrain;
            // If neither terrain nor raycast gives a height, the offset target's own Y is used.
            float ground = desiredPos.y;

            if (_activeTerrain != null)
            {
                // SampleHeight is relative to the terrain object, so the terrain's world Y is
                // added.
                ground = _activeTerrain.SampleHeight(desiredPos) + _activeTerrain.transform.position.y;
            }
            else
            {
                // Fallback raycast snap when there is no active terrain
                if (Physics.Raycast(desiredPos + Vector3.up * 10f, Vector3.down, out RaycastHit hit, 30f))
                {
                    ground = hit.point.y;
                }
            }

            desiredPos.y = ground + _heightAboveGround;

            // Smoothly track the character if running, or snap directly in editor mode
            if (Application.isPlaying)
            {
                // The factor is Time.deltaTime × 6, about 0.1 per frame at 60 fps, giving
                // exponential smoothing toward the point. Above about 0.17 s per frame, the factor
                // reaches 1 and Lerp snaps.
                transform.position = Vector3.Lerp(transform.position, desiredPos, Time.deltaTime * _followSmoothness);
            }
            else
            {
                transform.position = desiredPos;
            }
        }

        /// <summary>
        /// Unlike UpdatePosition, this adds no downwind lead and has no raycast fallback, so
        /// without terrain it keeps the target's Y.
        /// </summary>
        private void SnapToGround()
        {
            if (_targetToFollow == null) return;
            Vector3 p = _targetToFollow.position;
            if (_activeTerrain == null) _activeTerrain = Terrain.activeTerrain;
            if (_activeTerrain != null)
            {
                p.y = _activeTerrain.SampleHeight(p) + _activeTerrain.transform.position.y + _heightAboveGround;
            }
            transform.position = p;
        }

        private void UpdateWindDynamics()
        {
            EnsureVfx();
            // Skips the VFX writes when the graph is missing, disabled or has no asset, as can
            // happen in the editor.
            if (_vfx == null || !_vfx.isActiveAndEnabled || _vfx.visualEffectAsset == null) return;

            // Procedural natural wind intensity using perlin noise
            float gustNoise = Mathf.PerlinNoise(Time.time * _gustFrequency, 0.42f);
            // Maps noise 0.25 to 0 and 0.85 to 1, and SmoothStep clamps outside that range. Noise
            // of 0.55 gives t = 0.5 and a factor of 0.5, so the wind speed is 4.5 + 3 × 0.5 = 6
            // m/s.
            float gustFactor = Mathf.SmoothStep(0f, 1f, (gustNoise - 0.25f) / 0.6f);
            float currentWindSpeed = _baseWindSpeed + (_gustAddedSpeed * gustFactor);

            Vector3 dir = _windDirection.sqrMagnitude > 0.001f ? _windDirection.normalized : Vector3.right;
            Vector3 velocity = dir * currentWindSpeed;

            // Set standard VFX properties
            if (_vfx.HasVector3(WindDirectionProp)) _vfx.SetVector3(WindDirectionProp, dir);
            if (_vfx.HasVector3(WindVelocityProp)) _vfx.SetVector3(WindVelocityProp, velocity);
            if (_vfx.HasFloat(WindSpeedProp)) _vfx.SetFloat(WindSpeedProp, currentWindSpeed);
            if (_vfx.HasFloat(GustIntensityProp)) _vfx.SetFloat(GustIntensityProp, gustFactor);
            
            // Sync visual color palettes and custom spawn multipliers dynamically
            if (_vfx.HasVector4(SandColorProp)) _vfx.SetVector4(SandColorProp, _sandWispColor);
            if (_vfx.HasVector4(GlintColorProp)) _vfx.SetVector4(GlintColorProp, _glintGrainColor);
            // Gusts scale spawning by up to 1.8 times. With intensity 1 and a gust factor of 0.5,
            // the multiplier is 1.4.
            if (_vfx.HasFloat(SpawnRateMultiplierProp)) _vfx.SetFloat(SpawnRateMultiplierProp, _spawnIntensity * (1.0f + gustFactor * 0.8f));
        }

        private void OnDrawGizmosSelected()
        {
            // Draw a boundary box representing the sandstorm volume
            Gizmos.color = new Color(0.9f, 0.75f, 0.4f, 0.4f);
            // Fixed 25 × 0.5 × 25 box, not read from the VFX bounds.
            Gizmos.DrawWireCube(transform.position + Vector3.up * 0.1f, new Vector3(25, 0.5f, 25));
            
            // Draw wind direction gizmo ray
            Vector3 dir = _windDirection.sqrMagnitude > 0.001f ? _windDirection.normalized : Vector3.right;
            Gizmos.color = Color.cyan;
            Gizmos.DrawRay(transform.position, dir * 4f);
        }
    }
}
