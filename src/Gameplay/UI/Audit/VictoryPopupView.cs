/*
 * A victory popup that shows a coin reward and closes itself through the UI service's popup stack.
 */
using BeachChaos.Services.UI;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace BeachChaos.Gameplay.UI.Audit
{
    /// <summary>
    /// Окно экрана "Победа"
    /// </summary>
    public sealed class VictoryPopupView : UIPopupView
    {
        [SerializeField] private TextMeshProUGUI _rewardText;
        [SerializeField] private Button _continueButton;

        private IUIService _uiService;

        [Inject]
        public void Construct(IUIService uiService)
        {
            _uiService = uiService;
            _uiService?.RegisterPopup(this);
        }

        protected override void Awake()
        {
            base.Awake();
            // Closing the top popup, rather than hiding directly, keeps the UI service's stack
            // consistent.
            _continueButton.onClick.AddListener(() => _uiService.CloseTopPopupAsync().Forget());
        }

        private void OnDestroy()
        {
            _uiService?.UnregisterPopup<VictoryPopupView>(this);
        }

        /// <summary>
        /// Only updates the text; it does not open the popup.
        /// </summary>
        public void SetReward(int amount)
        {
            _rewardText.text = $"Клад найден! +{amount} монет";
        }
    }
}
