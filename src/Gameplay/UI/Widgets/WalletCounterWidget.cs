/*
 * Shows the wallet's coin count and animates every change after the first value. Each change
 * punches the text, flashes it gold or red and fades it back to its original colour, and plays a
 * sound on gains. It also spawns a floating "+n" or "-n" copy of the text that pops, drifts and
 * fades before destroying itself. _lastCoins holds the previous value, so the first emission only
 * sets the text. The base colour is captured in Awake, before any flash can alter it.
 */
using System;
using BeachChaos.Gameplay.Inventory;
using BeachChaos.Services.Audio;
using BeachChaos.Services.UI;
using DG.Tweening;
using R3;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace BeachChaos.Gameplay.UI.Widgets
{
    public class WalletCounterWidget : UIHudView
    {
        [SerializeField] private TextMeshProUGUI _coinsText;
        [SerializeField] private SoundData _coinEarnSound;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        private IWalletService _wallet;
        private IAudioService _audioService;

        /// <summary>
        /// -1 marks that no balance has been seen yet.
        /// </summary>
        private int _lastCoins = -1;
        private Color _baseTextColor = Color.white;

        [Inject]
        public void Construct(IWalletService wallet, [InjectOptional] IAudioService audioService)
        {
            _wallet = wallet;
            _audioService = audioService;
        }

        protected override void Awake()
        {
            base.Awake();
            if (_coinsText != null)
            {
                // Captured before Start subscribes, so each flash fades back to the colour set on
                // the component rather than to a flash colour.
                _baseTextColor = _coinsText.color;
            }
        }

        private void Start()
        {
            if (_wallet == null) return;

            _wallet.Coins.Subscribe(coins =>
            {
                if (_coinsText != null)
                {
                    // The text and _lastCoins are only updated when the text reference exists.
                    _coinsText.text = $"{coins}";
                    
                    if (_lastCoins >= 0 && coins != _lastCoins)
                    {
                        // Example: a change from 50 to 65 gives a delta of 15, so a gold flash,
                        // the earn sound and a floating "+15".
                        int delta = coins - _lastCoins;

                        // 1. Punch scale animation on the text component
                        _coinsText.transform.DOKill();
                        // Restores the scale after DOKill so a punch that was cut short does not
                        // carry over into the new one.
                        _coinsText.transform.localScale = Vector3.one;
                        _coinsText.transform.DOPunchScale(Vector3.one * 0.25f, 0.25f, 10, 1f);

                        // 2. Flash color
                        _coinsText.DOKill();
                        // Gold for gains and red for losses; each flash fades back to the base
                        // colour over 0.4s.
                        Color flashColor = delta > 0 ? new Color(1f, 0.95f, 0.4f, 1f) : new Color(1f, 0.4f, 0.4f, 1f);
                        _coinsText.color = flashColor;
                        _coinsText.DOColor(_baseTextColor, 0.4f);

                        // 3. Play audio SFX
                        if (delta > 0 && _audioService != null && _coinEarnSound != null)
                        {
                            _audioService.PlaySfx(_coinEarnSound, 1.0f);
                        }

                        // 4. Spawn floating text animation
                        SpawnFloatingText(delta);
                    }

                    _lastCoins = coins;
                }
            }).AddTo(_disposables);
        }

        private void SpawnFloatingText(int delta)
        {
            if (_coinsText == null) return;

            // Instantiate clone of the text
            GameObject floaterGo = Instantiate(_coinsText.gameObject, transform);
            floaterGo.SetActive(true);

            // The clone is parented to this widget's transform and copies the text's current text,
            // colour and scale.
            var floaterText = floaterGo.GetComponent<TextMeshProUGUI>();
            if (floaterText == null) return;

            floaterText.text = delta > 0 ? $"+{delta}" : $"{delta}";
            floaterText.color = delta > 0 ? new Color(0.2f, 1f, 0.4f, 1f) : new Color(1f, 0.35f, 0.35f, 1f);
            // Gains are green and losses red, and the floating text is drawn 10% larger than the
            // counter.
            floaterText.fontSize = _coinsText.fontSize * 1.1f;

            RectTransform floaterRect = floaterGo.GetComponent<RectTransform>();
            // Starts at the text's anchored position, 15 units lower for gains (which then rise)
            // and 15 units higher for losses (which then fall).
            floaterRect.anchoredPosition = _coinsText.rectTransform.anchoredPosition + new Vector2(0f, delta > 0 ? -15f : 15f);
            // Starts small so the first sequence step can pop it up to 1.15.
            floaterRect.localScale = Vector3.one * 0.6f;

            // The sequence pops the scale over 0.15s, then moves and fades together over 0.65s,
            // about 0.8s in all.
            Sequence seq = DOTween.Sequence();
            seq.Append(floaterRect.DOScale(1.15f, 0.15f).SetEase(Ease.OutBack));
            // The target Y is computed once when the sequence is built: 35 units up for gains and
            // 30 down for losses from the offset start.
            seq.Append(floaterRect.DOAnchorPosY(floaterRect.anchoredPosition.y + (delta > 0 ? 35f : -30f), 0.65f).SetEase(Ease.OutQuad));
            seq.Join(floaterText.DOFade(0f, 0.65f).SetEase(Ease.InQuad));
            // Each floater destroys itself when its sequence finishes.
            seq.OnComplete(() => Destroy(floaterGo));
        }

        private void OnDestroy()
        {
            // Stops tweens on the counter text; floaters are children of this transform and go
            // with it.
            _disposables.Dispose();
            if (_coinsText != null)
            {
                _coinsText.transform.DOKill();
                _coinsText.DOKill();
            }
        }
    }
}
