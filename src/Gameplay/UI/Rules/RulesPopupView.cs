/*
 * Popup that shows four rule cards (swimming, alcohol, music, ticket price) and keeps them in step
 * with the regulation service. Zenject calls Construct with the services, and the popup registers
 * itself with the UI service there. Each ShowAsync plays a page sound, awaits the base show, binds
 * the cards from the rules database and the service's active option indices, then subscribes to
 * rule-change events. A card click only calls SetRuleOption; the service's change event comes back
 * through OnRuleChanged to repaint that card, so the cards follow service state. HideAsync and
 * OnDestroy drop the subscription.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Threading;
using TMPro;
using BeachChaos.Gameplay.Rules;
using BeachChaos.Services.Audio;
using BeachChaos.Services.Input;
using BeachChaos.Services.UI;
using R3;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace BeachChaos.Gameplay.UI.Rules
{
    public class RulesPopupView : UIPopupView
    {
        [Header("Close")]
        [SerializeField] private Button _closeButton;

        [Header("Audio")]
        [SerializeField] private SoundData _pageSound;

        [Header("Rule Cards")]
        [SerializeField] private RuleCardWidget _swimmingCard;
        [SerializeField] private RuleCardWidget _alcoholCard;
        [SerializeField] private RuleCardWidget _musicCard;
        [SerializeField] private RuleCardWidget _ticketPriceCard;

        private readonly CompositeDisposable _disposables = new();

        private IBeachRegulationService _regulationService;
        private BeachRulesDatabaseSO _database;
        private IUIService _uiService;
        private IInputService _inputService;
        private IAudioService _audioService;

        [Inject]
        public void Construct(
            IBeachRegulationService regulationService,
            [InjectOptional] BeachRulesDatabaseSO database,
            IUIService uiService,
            IInputService inputService,
            [InjectOptional] IAudioService audioService = null)
        {
            _regulationService = regulationService;
            _database = database;
            _uiService = uiService;
            _inputService = inputService;
            _audioService = audioService;

            // Registration happens at injection time rather than in Awake, and OnDestroy undoes
            // it.
            _uiService?.RegisterPopup(this);
        }

        protected override void Awake()
        {
            base.Awake();

            if (_closeButton != null)
            {
                _closeButton.onClick.AddListener(() => CloseAsync().Forget());
            }

            // Falls back to a Resources asset when nothing is assigned in the inspector; if that
            // load finds nothing too, the sound stays null and ShowAsync plays nothing.
            if (_pageSound == null)
            {
                _pageSound = Resources.Load<SoundData>("Sound/SoundData_PageFlip");
            }
        }

        private void OnDestroy()
        {
            // Ends any rule-change subscription still alive when the popup is destroyed while
            // shown.
            _disposables.Dispose();
            _uiService?.UnregisterPopup(this);
        }

        public override async UniTask ShowAsync(CancellationToken ct = default)
        {
            if (_pageSound != null && _audioService != null)
            {
                _audioService.PlaySfx(_pageSound);
            }

            await base.ShowAsync(ct);
            
            // Clearing first drops a subscription left from an earlier show, so showing twice
            // without hiding does not handle each change twice.
            _disposables.Clear();
            BindRuleCards();

            if (_regulationService != null)
            {
                _regulationService.OnRuleChanged.Subscribe(OnRuleChanged).AddTo(_disposables);
            }
        }

        public override async UniTask HideAsync(CancellationToken ct = default)
        {
            _disposables.Clear();
            await base.HideAsync(ct);
        }

        private void BindRuleCards()
        {
            // Without a database or regulation service the cards keep whatever they showed before.
            if (_database == null || _regulationService == null)
            {
                return;
            }

            SetupCard(_swimmingCard, BeachRuleCategory.Swimming);
            SetupCard(_alcoholCard, BeachRuleCategory.Alcohol);
            SetupCard(_musicCard, BeachRuleCategory.Music);
            SetupCard(_ticketPriceCard, BeachRuleCategory.TicketPrice);
        }

        private void SetupCard(RuleCardWidget widget, BeachRuleCategory category)
        {
            if (widget == null)
            {
                return;
            }

            var rule = _database.GetRule(category);
            if (rule == null)
            {
                return;
            }

            int activeIndex = _regulationService.GetActiveOptionIndex(category);
            // The callback only forwards the choice to the service; the card is repainted later by
            // OnRuleChanged, not here.
            widget.Setup(rule, activeIndex, (cat, idx) => 
            {
                _regulationService.SetRuleOption(cat, idx);
            });
        }

        private void OnRuleChanged(BeachRuleCategory category)
        {
            // Reads the option back from the service rather than trusting the clicked index, so
            // the card shows the value the service actually holds.
            int activeIndex = _regulationService.GetActiveOptionIndex(category);
            // Categories other than these four are ignored.
            switch (category)
            {
                case BeachRuleCategory.Swimming:
                    _swimmingCard?.UpdateSelection(activeIndex);
                    break;
                case BeachRuleCategory.Alcohol:
                    _alcoholCard?.UpdateSelection(activeIndex);
                    break;
                case BeachRuleCategory.Music:
                    _musicCard?.UpdateSelection(activeIndex);
                    break;
                case BeachRuleCategory.TicketPrice:
                    _ticketPriceCard?.UpdateSelection(activeIndex);
                    break;
            }
        }

        private async UniTaskVoid CloseAsync()
        {
            // With a UI service the popup closes through its top-popup close; without one it hides
            // itself directly.
            if (_uiService != null)
            {
                await _uiService.CloseTopPopupAsync();
            }
            else
            {
                await HideAsync();
            }
        }
    }
}
