/*
 * Shows the metal detector's scan zone as a box around the player, sized from the detector's scan
 * radius, tinted by its mode, faded in only while the detector is the active tool and scanning,
 * and flashed on every beep. Zenject supplies the player, tool controller and detector through
 * Construct. Awake builds the projector if needed, and Start subscribes to the reactive streams.
 * Each stream starts a DOTween tween that writes into a field, and every tween step calls
 * ApplyProperties, which pushes colour, fade and flash to the shader and turns the renderer on or
 * off. OnDestroy releases all subscriptions and tweens.
 */
using System;
using BeachChaos.Gameplay.Player;
using DG.Tweening;
using R3;
using UnityEngine;
using UnityEngine.Rendering;
using Zenject;

namespace BeachChaos.Gameplay.Tools
{
    /// <summary>
    /// Визуализирует зону сканирования металлоискателя в виде голографического конуса.
    /// Размещает у игрока куб-проектор и подсвечивает его вспышкой при каждом писке.
    /// </summary>
    public class MetalDetectorScannerView : MonoBehaviour
    {
        /// <summary>
        /// Target tints for the two detector modes; the mode subscription picks one and tweens
        /// _currentColor towards it.
        /// </summary>
        [Header("Visual Settings")]
        [SerializeField] private Color _silentColor = new Color(0.11f, 0.89f, 0.72f, 1.0f); // Cyan/Teal
        [SerializeField] private Color _loudColor = new Color(1.0f, 0.65f, 0.12f, 1.0f);  // Amber/Orange
        [Header("References")]
        [SerializeField] private MeshRenderer _projectorRenderer;
        [SerializeField] private Material _scannerMaterial;
        /// <summary>
        /// Becomes the Y scale of the unit cube; only the horizontal scale follows the scan radius.
        /// </summary>
        [SerializeField] private float _boxHeight = 5.0f;
        [SerializeField] private float _fadeDuration = 0.25f;

        /// <summary>
        /// Filled by Construct; if the detector or tool controller is missing, Start subscribes to
        /// nothing and the box stays hidden.
        /// </summary>
        private PlayerView _playerView;
        private PlayerToolController _toolController;
        private MetalDetectorTool _detectorTool;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// These fields hold the only values written to the shader; tweens change them and
        /// ApplyProperties copies them into the property block.
        /// </summary>
        private MaterialPropertyBlock _propBlock;
        private float _currentFade;
        private float _currentBeepFlash;
        private Color _currentColor;
        /// <summary>
        /// Starting point for the first radius tween, and the radius EnsureProjector uses for the
        /// initial scale before any mode event arrives.
        /// </summary>
        private float _currentRadius = 3.0f;

        /// <summary>
        /// One tween per animated value; each is killed before a new one starts so two tweens never
        /// write the same field at once.
        /// </summary>
        private Tween _fadeTween;
        private Tween _beepTween;
        private Tween _scaleTween;
        private Tween _colorTween;

        // Шейдерные идентификаторы
        private static readonly int ColorProp = Shader.PropertyToID("_Color");
        /// <summary>
        /// Property ids are resolved once; the names must match the properties the scanner shader
        /// exposes.
        /// </summary>
        private static readonly int FadeProp = Shader.PropertyToID("_Fade");
        private static readonly int BeepFlashProp = Shader.PropertyToID("_BeepFlash");

        [Inject]
        public void Construct(PlayerView playerView, PlayerToolController toolController, MetalDetectorTool detectorTool)
        {
            _playerView = playerView;
            _toolController = toolController;
            _detectorTool = detectorTool;
        }

        /// <summary>
        /// EnsureProjector must run before ApplyProperties, or the renderer check would skip the
        /// first write; fade starts at 0, so the first apply leaves the renderer disabled.
        /// </summary>
        private void Awake()
        {
            _propBlock = new MaterialPropertyBlock();
            _currentColor = _silentColor;
            
            EnsureProjector();
            ApplyProperties();
        }

        private void Start()
        {
            if (_detectorTool == null || _toolController == null) return;

            // Отслеживаем смену инструментов
            _toolController.ActiveTool
                .Subscribe(activeTool =>
                {
                    // Switching tools only hides the box; showing it waits for the scanning
                    // stream.
                    if (activeTool == null || activeTool.Type != ToolType.MetalDetector)
                    {
                        AnimateFade(0f);
                    }
                })
                .AddTo(_disposables);

            // Отслеживаем активацию/деактивацию сканирования
            _detectorTool.IsScanningReactive
                .Subscribe(isScanning =>
                {
                    // Reads the active tool at emission time, so scanning while another tool is
                    // held keeps the box hidden.
                    bool isDetectorActive = _toolController.ActiveTool.CurrentValue?.Type == ToolType.MetalDetector;
                    bool targetFade = isScanning && isDetectorActive;
                    AnimateFade(targetFade ? 1.0f : 0.0f);
                })
                .AddTo(_disposables);

            // Изменение режима или уровня детектора
            _detectorTool.ModeReactive
                .CombineLatest(_detectorTool.TierReactive, (mode, tier) => mode)
                .Subscribe(mode =>
                {
                    // Tier changes are combined in only to re-trigger this; the radius comes from
                    // ScanRadius when the event fires, and nothing fires until both sources have
                    // produced a value.
                    Color targetColor = (mode == DetectorMode.Loud) ? _loudColor : _silentColor;
                    AnimateModeChange(_detectorTool.ScanRadius, targetColor);
                })
                .AddTo(_disposables);

            // Обработка импульса звуковой сигнализации (Beep Flash)
            _detectorTool.OnBeep
                .Subscribe(normalizedDist =>
                {
                    TriggerBeepFlash(normalizedDist);
                })
                .AddTo(_disposables);
        }

        private void LateUpdate()
        {
            // Runs after Update so the box follows the player's final position for the frame; it
            // is skipped while faded out, using the same 0.001 threshold that disables the
            // renderer.
            if (_playerView == null || _currentFade <= 0.001f) return;

            // Проектор следует за игроком
            transform.position = _playerView.transform.position;
        }

        /// <summary>
        /// Tweens from the current value, so reversing mid-fade continues smoothly instead of
        /// jumping.
        /// </summary>
        private void AnimateFade(float targetFade)
        {
            _fadeTween?.Kill();
            _fadeTween = DOTween.To(() => _currentFade, x =>
            {
                _currentFade = x;
                ApplyProperties();
            }, targetFade, _fadeDuration)
            .SetEase(Ease.OutQuad);
        }

        /// <summary>
        /// Radius eases over 0.35 s and colour over 0.3 s; both start from their current values.
        /// </summary>
        private void AnimateModeChange(float targetRadius, Color targetColor)
        {
            _scaleTween?.Kill();
            _scaleTween = DOTween.To(() => _currentRadius, x =>
            {
                _currentRadius = x;
                UpdateProjectorScale();
            }, targetRadius, 0.35f)
            .SetEase(Ease.OutCubic);

            _colorTween?.Kill();
            _colorTween = DOTween.To(() => _currentColor, x =>
            {
                _currentColor = x;
                ApplyProperties();
            }, targetColor, 0.3f);
        }

        private void TriggerBeepFlash(float normalizedDist)
        {
            // Сила флэша: чем ближе клад (normalizedDist -> 0), тем ярче вспышка.
            float targetFlash = Mathf.Lerp(1.8f, 1.0f, normalizedDist);
            
            // Example: normalizedDist 0 gives 1.8, 0.5 gives 1.4 and 1 gives 1.0; Mathf.Lerp
            // clamps t, so out-of-range inputs stay within 1.0 to 1.8. The flash is set at once
            // and then decays to 0 over 0.18 s.
            _beepTween?.Kill();
            _currentBeepFlash = targetFlash;
            ApplyProperties();

            _beepTween = DOTween.To(() => _currentBeepFlash, x =>
            {
                _currentBeepFlash = x;
                ApplyProperties();
            }, 0f, 0.18f)
            .SetEase(Ease.OutQuad);
        }

        /// <summary>
        /// Example: radius 3 gives a scale of (6, _boxHeight, 6), so the cube spans the radius on
        /// each side of the player.
        /// </summary>
        private void UpdateProjectorScale()
        {
            // Куб Unity 1x1x1 -> масштабируется на [Radius * 2, _boxHeight, Radius * 2]
            float horizontalScale = _currentRadius * 2f;
            // Scales this transform, which carries the projector as a child.
            transform.localScale = new Vector3(horizontalScale, _boxHeight, horizontalScale);
        }

        private void ApplyProperties()
        {
            if (_projectorRenderer == null) return;

            // Reads the block first so that any other values already on the renderer's block are
            // kept.
            _projectorRenderer.GetPropertyBlock(_propBlock);
            _propBlock.SetColor(ColorProp, _currentColor);
            _propBlock.SetFloat(FadeProp, _currentFade);
            _propBlock.SetFloat(BeepFlashProp, _currentBeepFlash);
            _projectorRenderer.SetPropertyBlock(_propBlock);

            // Disabling the renderer near zero fade avoids drawing an invisible box.
            _projectorRenderer.enabled = _currentFade > 0.001f;
        }

        /// <summary>
        /// Builds a child cube renderer only when none is assigned in the inspector.
        /// </summary>
        private void EnsureProjector()
        {
            if (_projectorRenderer != null) return;

            var projectorGO = new GameObject("ScannerBoxProjector");
            // worldPositionStays false puts the child at the parent's origin, so it inherits the
            // parent's position and scale.
            projectorGO.transform.SetParent(transform, false);

            var meshFilter = projectorGO.AddComponent<MeshFilter>();
            meshFilter.sharedMesh = Resources.GetBuiltinResource<Mesh>("Cube.fbx");

            _projectorRenderer = projectorGO.AddComponent<MeshRenderer>();
            _projectorRenderer.shadowCastingMode = ShadowCastingMode.Off;
            _projectorRenderer.receiveShadows = false;

            if (_scannerMaterial == null)
            {
                // Falls back to a shader lookup by name; if that also fails, the renderer is left
                // without a material.
                var shader = Shader.Find("BeachChaos/ScannerZone");
                if (shader != null)
                {
                    _scannerMaterial = new Material(shader);
                }
            }

            if (_scannerMaterial != null)
            {
                _projectorRenderer.sharedMaterial = _scannerMaterial;
            }

            UpdateProjectorScale();
        }

        /// <summary>
        /// Disposes subscriptions and kills tweens so no callback touches this object after it is
        /// destroyed.
        /// </summary>
        private void OnDestroy()
        {
            _disposables.Dispose();
            _fadeTween?.Kill();
            _beepTween?.Kill();
            _scaleTween?.Kill();
            _colorTween?.Kill();
        }
    }
}
