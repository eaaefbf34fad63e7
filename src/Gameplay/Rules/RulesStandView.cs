/*
 * Scene object the player interacts with to open the beach rules popup. The UI service arrives
 * through method injection. The popup opens asynchronously without being awaited. Without the
 * service, interacting only logs a warning, and the prompt is always shown as available.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;
using BeachChaos.Services.UI;
using BeachChaos.Gameplay.Interaction;
using BeachChaos.Gameplay.UI.Rules;

namespace BeachChaos.Gameplay.Rules
{
    public class RulesStandView : MonoBehaviour, IInteractable
    {
        [SerializeField] private string _promptText = "[E] Стенд правил пляжа";
        
        private IUIService _uiService;

        public string PromptText => _promptText;
        public bool IsPromptAvailable => true;

        [Inject]
        public void Construct(IUIService uiService)
        {
            _uiService = uiService;
        }

        public void Interact()
        {
            if (_uiService != null)
            {
                _uiService.OpenPopupAsync<RulesPopupView>().Forget();
            }
            else
            {
                Debug.LogWarning("[RulesStandView] IUIService is not injected!");
            }
        }
    }
}
