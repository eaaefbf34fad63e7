/*
 * Metal detector tool that scans around the player while the primary action is held. On each Tick
 * it gathers nearby colliders, picks the closest detectable whose depth tier is within the
 * detector tier, and beeps at an interval that shortens as the target gets closer. Silent mode and
 * the valuable-only filter stay locked until their unlock methods are called, and their toggle
 * inputs only act while the tool is equipped. Reactive properties and a beep stream publish
 * scanning, mode, tier and filter state to observers. Dispose releases the input subscriptions and
 * all reactive objects.
 */
using System;
using BeachChaos.Gameplay.Detection;
using BeachChaos.Gameplay.Player;
using BeachChaos.Services.Audio;
using BeachChaos.Services.Input;
using R3;
using UnityEngine;
using Zenject;

namespace BeachChaos.Gameplay.Tools
{
    public class MetalDetectorTool : ITool, ITickable, IDisposable
    {
        private readonly PlayerView _playerView;
        private readonly PlayerConfigSO _playerConfig;
        private readonly MetalDetectorConfigSO _detectorConfig;
        private readonly IAudioService _audioService;
        /// <summary>
        /// Holds the two input subscriptions created in the constructor; disposed in Dispose.
        /// </summary>
        private readonly CompositeDisposable _disposables = new();

        private bool _isScanning;
        private bool _isEquipped;
        /// <summary>
        /// Ranges from 1 to 4 through Upgrade. It is both the deepest DepthTier the detector can
        /// find and, minus one, the index into TierRadii.
        /// </summary>
        private int _currentTier = 1;
        private DetectorMode _currentMode = DetectorMode.Loud;
        private bool _silentUnlocked;
        private bool _filterUnlocked;
        /// <summary>
        /// Time.time of the last beep; it starts at 0, so the first beep can play as soon as a
        /// target is found.
        /// </summary>
        private float _lastBeepTime;

        /// <summary>
        /// Observable mirrors of the state fields. The valuable-filter on/off state lives only in
        /// _valuableFilterReactive.
        /// </summary>
        private readonly ReactiveProperty<bool> _isScanningReactive = new(false);
        private readonly ReactiveProperty<DetectorMode> _modeReactive = new(DetectorMode.Loud);
        private readonly ReactiveProperty<int> _tierReactive = new(1);
        private readonly ReactiveProperty<bool> _valuableFilterReactive = new(false);
        /// <summary>
        /// Emits the normalized distance of every beep, from 0 right on top of the target to 1 at
        /// the scan edge.
        /// </summary>
        private readonly Subject<float> _onBeepSubject = new();

        /// <summary>
        /// Fixed 64-entry buffer, so a scan considers at most 64 colliders without allocating.
        /// </summary>
        private readonly Collider[] _hitBuffer = new Collider[64];

        public ToolType Type => ToolType.MetalDetector;
        public int CurrentTier => _currentTier;
        /// <summary>
        /// Uses 0.75 when no detector config is injected.
        /// </summary>
        public float MoveSpeedMultiplier => _detectorConfig != null ? _detectorConfig.SpeedMultiplier : 0.75f;

        public DetectorMode CurrentMode => _currentMode;
        public bool IsScanning => _isScanning;
        public bool SilentModeUnlocked => _silentUnlocked;
        public bool ValuableFilterUnlocked => _filterUnlocked;
        public bool ValuableFilterEnabled => _valuableFilterReactive.CurrentValue;

        public float ScanRadius
        {
            get
            {
                var radii = _detectorConfig?.TierRadii;
                // Tier picks the radius, clamped to the last entry. Example: radii [2, 3, 4] at
                // tier 4 give index min(3, 2) = 2, so 4. A missing config or empty array gives 2.
                var baseRadius = radii != null && radii.Length > 0 ? radii[Mathf.Min(_currentTier - 1, radii.Length - 1)] : 2f;
                if (_currentMode == DetectorMode.Silent && _detectorConfig != null)
                {
                    // Silent mode scales by the ratio of the config radii. Example: base 4,
                    // SilentRadius 3, LoudRadius 6 gives 2.
                    baseRadius *= (_detectorConfig.SilentRadius / _detectorConfig.LoudRadius);
                }
                return baseRadius;
            }
        }

        public ReadOnlyReactiveProperty<bool> IsScanningReactive => _isScanningReactive;
        public ReadOnlyReactiveProperty<DetectorMode> ModeReactive => _modeReactive;
        public ReadOnlyReactiveProperty<int> TierReactive => _tierReactive;
        public ReadOnlyReactiveProperty<bool> ValuableFilterReactive => _valuableFilterReactive;
        public Observable<float> OnBeep => _onBeepSubject;

        public MetalDetectorConfigSO Config => _detectorConfig;

        /// <summary>
        /// The detector config is optional; every use of it below falls back to hard-coded values
        /// when it is null.
        /// </summary>
        public MetalDetectorTool(
            PlayerView playerView,
            PlayerConfigSO playerConfig,
            [InjectOptional] MetalDetectorConfigSO detectorConfig,
            IAudioService audioService,
            IInputService inputService)
        {
            _playerView = playerView;
            _playerConfig = playerConfig;
            _detectorConfig = detectorConfig;
            _audioService = audioService;

            // The dedicated mode key works only while this tool is in hand. The controller also
            // routes the secondary action to SecondaryDown, so either input can switch the mode.
            inputService.OnDetectorModeToggle
                .Subscribe(_ =>
                {
                    if (_isEquipped)
                        SecondaryDown();
                })
                .AddTo(_disposables);

            inputService.OnDetectorFilterToggle
                .Subscribe(_ =>
                {
                    if (_isEquipped)
                        ToggleValuableFilter();
                })
                .AddTo(_disposables);
        }

        /// <summary>
        /// Only raises the scanning flag; Tick does the detection while the flag stays set.
        /// </summary>
        public void PrimaryDown()
        {
            _isScanning = true;
            _isScanningReactive.Value = true;
            Debug.Log($"[MetalDetector] Сканирование начато ({_currentMode})");
        }

        public void PrimaryUp()
        {
            _isScanning = false;
            _isScanningReactive.Value = false;
            Debug.Log("[MetalDetector] Сканирование остановлено");
        }

        /// <summary>
        /// Does nothing until silent mode is unlocked. After that it flips between Loud and Silent
        /// and publishes the new mode.
        /// </summary>
        public void SecondaryDown()
        {
            if (!_silentUnlocked) return;

            _currentMode = _currentMode == DetectorMode.Silent ? DetectorMode.Loud : DetectorMode.Silent;
            _modeReactive.Value = _currentMode;
        }

        public void SecondaryUp() { }

        public void Equip()
        {
            _isEquipped = true;
        }

        /// <summary>
        /// Also clears scanning, so switching tools while the button is held stops the scan and
        /// Tick exits early.
        /// </summary>
        public void Unequip()
        {
            _isEquipped = false;
            _isScanning = false;
            _isScanningReactive.Value = false;
        }

        public void Upgrade()
        {
            // Capped at 4. Example: tier 3 becomes 4, and tier 4 stays 4.
            _currentTier = Mathf.Min(4, _currentTier + 1);
            _tierReactive.Value = _currentTier;
        }

        /// <summary>Разблокировать тихий режим работы детектора.</summary>
        public void UnlockSilentMode()
        {
            // Unlocking does not switch the mode; the player still has to toggle it.
            _silentUnlocked = true;
        }

        /// <summary>Разблокировать фильтр только ценных сигналов.</summary>
        public void UnlockValuableFilter()
        {
            _filterUnlocked = true;
        }

        public void ToggleValuableFilter()
        {
            // Ignored until UnlockValuableFilter has run. After that each call flips the filter.
            if (!_filterUnlocked) return;
            _valuableFilterReactive.Value = !_valuableFilterReactive.Value;
        }

        public void Dispose()
        {
            // Input subscriptions go first, so no handler can touch the reactive objects after
            // they are disposed.
            _disposables.Dispose();
            _isScanningReactive.Dispose();
            _modeReactive.Dispose();
            _tierReactive.Dispose();
            _valuableFilterReactive.Dispose();
            _onBeepSubject.Dispose();
        }

        public void Tick()
        {
            // Runs only while PrimaryDown is active and no PrimaryUp or Unequip has cleared it.
            if (!_isScanning || _playerView == null) return;

            var playerPos = _playerView.transform.position;
            float radius = ScanRadius;

            // Uses the player's interactable layers as the scan mask; hits holds how many buffer
            // slots were filled.
            int hits = Physics.OverlapSphereNonAlloc(playerPos, radius, _hitBuffer, _playerConfig.InteractableLayers);
            IDetectable bestTarget = null;
            float bestDist = float.MaxValue;

            for (int i = 0; i < hits; i++)
            {
                var col = _hitBuffer[i];
                if (col == null) continue;

                // Depth gate example: at tier 2, targets of depth 1 and 2 are found and depth 3 is
                // skipped.
                if (col.TryGetComponent<IDetectable>(out var detectable) 
                    && detectable.IsDetectable 
                    && detectable.DepthTier <= _currentTier)
                {
                    // With the filter on, every signal except HighValue is ignored, including its
                    // beeps.
                    if (_valuableFilterReactive.Value && detectable.SignalType != MetalSignalType.HighValue)
                        continue;

                    // Distance is taken to the detectable's Position rather than to its collider,
                    // so a collider that overlaps the sphere can still lie outside the radius and
                    // is dropped here.
                    float dist = Vector3.Distance(playerPos, detectable.Position);
                    if (dist <= radius && dist < bestDist)
                    {
                        bestDist = dist;
                        bestTarget = detectable;
                    }
                }
            }

            if (bestTarget != null)
            {
                float minInterval = _detectorConfig != null ? _detectorConfig.MinBeepInterval : 0.08f;
                float maxInterval = _detectorConfig != null ? _detectorConfig.MaxBeepInterval : 0.8f;
                // Example: distance 1 with radius 4 gives 0.25, so interval = 0.08 + 0.72 × 0.25 =
                // 0.26 s with the fallback values. Silent mode makes that 0.39 s.
                float normalizedDist = Mathf.Clamp01(bestDist / radius);

                float interval = Mathf.Lerp(minInterval, maxInterval, normalizedDist);
                if (_currentMode == DetectorMode.Silent)
                {
                    interval *= 1.5f;
                }

                // Throttles beeps so they come faster only as the target gets closer.
                if (Time.time - _lastBeepTime >= interval)
                {
                    _lastBeepTime = Time.time;
                    PlayBeep(bestTarget, normalizedDist);
                }
            }
        }

        /// <summary>
        /// Raises OnBeep on every beep, even when no sound plays. The sound is the type-specific
        /// one for HighValue or Junk when that is set, and DefaultBeepSound otherwise.
        /// </summary>
        private void PlayBeep(IDetectable target, float normalizedDist)
        {
            _onBeepSubject.OnNext(normalizedDist);

            SoundData soundToPlay = null;
            if (_detectorConfig != null)
            {
                if (target.SignalType == MetalSignalType.HighValue && _detectorConfig.HighValueBeepSound != null)
                {
                    soundToPlay = _detectorConfig.HighValueBeepSound;
                }
                else if (target.SignalType == MetalSignalType.Junk && _detectorConfig.JunkBeepSound != null)
                {
                    soundToPlay = _detectorConfig.JunkBeepSound;
                }
                else
                {
                    soundToPlay = _detectorConfig.DefaultBeepSound;
                }
            }

            if (soundToPlay != null && _audioService != null)
            {
                // Silent mode plays at 35% volume.
                float volumeMultiplier = _currentMode == DetectorMode.Silent ? 0.35f : 1.0f;
                _audioService.PlaySfx(soundToPlay, volumeMultiplier);
            }
            else
            {
                // Without a sound or audio service the beep is logged instead, showing closeness
                // as 1 − normalizedDist in percent.
                Debug.Log($"[MetalDetector PING] {target.SignalType} (Близость: {1f - normalizedDist:P0})");
            }
        }
    }
}
