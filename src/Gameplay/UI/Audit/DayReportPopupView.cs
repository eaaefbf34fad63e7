/*
 * Shows the end-of-day report: fills income, penalty, net-profit and star-rating texts from a
 * freshly generated audit report each time the popup is shown. The popup registers itself with the
 * UI service on injection and unregisters on destroy. The next-day button closes the top popup
 * and, only when no day-night cycle was injected, switches the level state machine to PrepState.
 */
using BeachChaos.Gameplay.Audit;
using BeachChaos.Gameplay.DayNightCycle;
using BeachChaos.Services.LevelState;
using BeachChaos.Services.UI;
using Cysharp.Threading.Tasks;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace BeachChaos.Gameplay.UI.Audit
{
    /// <summary>
    /// Окно отчета об итогах пляжного дня.
    /// Выводит доходы, штрафы, чистую прибыль и общую оценку дня.
    /// </summary>
    public class DayReportPopupView : UIPopupView
    {
        /// <summary>
        /// Every text reference is optional; PopulateReport skips any that are unassigned.
        /// </summary>
        [Header("Income Details")]
        [SerializeField] private TextMeshProUGUI _ticketsSoldText;
        [SerializeField] private TextMeshProUGUI _finesCollectedText;
        [SerializeField] private TextMeshProUGUI _lootSoldText;

        [Header("Penalties Details")]
        [SerializeField] private TextMeshProUGUI _injuriesText;
        [SerializeField] private TextMeshProUGUI _drowningsText;
        [SerializeField] private TextMeshProUGUI _rageQuitsText;

        [Header("Summary")]
        [SerializeField] private TextMeshProUGUI _netProfitText;
        [SerializeField] private TextMeshProUGUI _ratingStarsText;
        [SerializeField] private Button _nextDayButton;

        /// <summary>
        /// Used only for the net profit text, chosen by its sign.
        /// </summary>
        [Header("Colors")]
        [SerializeField] private Color _positiveColor = new Color(0.2f, 0.85f, 0.3f); // Зеленый
        [SerializeField] private Color _negativeColor = new Color(0.95f, 0.25f, 0.2f); // Красный

        private IBeachAuditService _auditService;
        private ILevelStateMachine _levelStateMachine;
        private IDayNightCycle _dayNightCycle;
        private IUIService _uiService;

        /// <summary>
        /// The day-night cycle and state machine are optional and may be null;
        /// OnNextDayClickedAsync checks both.
        /// </summary>
        [Inject]
        public void Construct(
            IBeachAuditService auditService,
            IUIService uiService,
            [InjectOptional] IDayNightCycle dayNightCycle,
            [InjectOptional] ILevelStateMachine levelStateMachine)
        {
            _auditService = auditService;
            _uiService = uiService;
            _dayNightCycle = dayNightCycle;
            _levelStateMachine = levelStateMachine;

            _uiService?.RegisterPopup(this);
        }

        protected override void Awake()
        {
            base.Awake();
            if (_nextDayButton != null)
            {
                // The click handler is fire-and-forget, so exceptions in the async close are not
                // awaited by the button.
                _nextDayButton.onClick.AddListener(() => OnNextDayClickedAsync().Forget());
            }
        }

        private void OnDestroy()
        {
            _uiService?.UnregisterPopup<DayReportPopupView>(this);
        }

        /// <summary>
        /// The report is generated and written after the base show finishes, and regenerated on
        /// every show.
        /// </summary>
        public override async UniTask ShowAsync(CancellationToken ct = default)
        {
            await base.ShowAsync(ct);
            PopulateReport();
        }

        private void PopulateReport()
        {
            if (_auditService == null) return;

            var report = _auditService.GenerateReport();

            if (_ticketsSoldText != null)
            {
                _ticketsSoldText.text = $"+{report.TicketRevenue}$ ({report.TicketsSold} чел.)";
            }

            if (_finesCollectedText != null)
            {
                _finesCollectedText.text = $"+{report.FinesRevenue}$ ({report.FinesCount} шт.)";
            }

            if (_lootSoldText != null)
            {
                _lootSoldText.text = $"+{report.LootSoldRevenue}$";
            }

            if (_injuriesText != null)
            {
                // Penalties get a literal leading minus; the totals are printed as the report
                // gives them.
                _injuriesText.text = $"-{report.InjuryPenaltyTotal}$ ({report.InjuriesCount} порезов)";
            }

            if (_drowningsText != null)
            {
                _drowningsText.text = $"-{report.DrowningPenaltyTotal}$ ({report.DrowningsCount} утонувших)";
            }

            if (_rageQuitsText != null)
            {
                _rageQuitsText.text = $"-{report.RageQuitPenaltyTotal}$ ({report.RageQuitsCount} ушедших)";
            }

            if (_netProfitText != null)
            {
                // Example: profit -120 gives "-120$" in red and 0 gives "+0$" in green; Mathf.Abs
                // avoids a double minus.
                int profit = report.NetProfit;
                _netProfitText.text = profit >= 0 ? $"+{profit}$" : $"-{Mathf.Abs(profit)}$";
                _netProfitText.color = profit >= 0 ? _positiveColor : _negativeColor;
            }

            if (_ratingStarsText != null)
            {
                _ratingStarsText.text = FormatStars(report.StarRating);
            }
        }

        /// <summary>
        /// Example: 3.6 rounds to 4, giving "4 / 5"; 0.2 rounds to 0 and is clamped to "1 / 5"; 7
        /// becomes "5 / 5". Mathf.RoundToInt rounds .5 to the even number, so 2.5 gives 2.
        /// </summary>
        private string FormatStars(float rating)
        {
            // Отображаем оценку в виде "3 / 5"
            int ratingInt = Mathf.RoundToInt(rating);
            ratingInt = Mathf.Clamp(ratingInt, 1, 5);
            return $"{ratingInt} / 5";
        }

        /// <summary>
        /// The popup is closed before any state switch, so the report is gone when PrepState
        /// begins.
        /// </summary>
        private async UniTaskVoid OnNextDayClickedAsync()
        {
            // Закрываем текущее модальное окно через UIService для сохранения консистентности стека
            if (_uiService != null)
            {
                await _uiService.CloseTopPopupAsync();
            }
            else
            {
                await HideAsync();
            }

            // With a day-night cycle present, nothing further happens here after closing.
            if (_dayNightCycle == null)
            {
                _levelStateMachine?.SwitchStateAsync<PrepState>().Forget();
            }
        }
    }
}
