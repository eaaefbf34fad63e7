/*
 * Beach stall object that the player interacts with to open the shop popup. Zenject injects the UI
 * service through Construct, and Interact opens ShopPopupView asynchronously. The prompt is always
 * available.
 */
using BeachChaos.Gameplay.Interaction;
using BeachChaos.Gameplay.UI.Shop;
using BeachChaos.Services.UI;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace BeachChaos.Gameplay.Shop
{
    /// <summary>
    /// Торговый прилавок на пляже. Расположен прямо на песке, открывает магазин апгрейдов.
    /// </summary>
    public class ShopStandView : MonoBehaviour, IInteractable
    {
        [SerializeField]
        private string _promptText = "Пляжная лавка [E]";

        private IUIService _uiService;

        public string PromptText => _promptText;
        /// <summary>
        /// The stall never hides its prompt, unlike interactables that depend on state.
        /// </summary>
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
                // Forget starts the popup opening without awaiting it, so Interact returns
                // immediately and errors are not passed back to the caller.
                _uiService.OpenPopupAsync<ShopPopupView>().Forget();
            }
            else
            {
                // Without injection the interaction only logs a warning and does nothing else.
                Debug.LogWarning("[ShopStandView] IUIService is not injected!");
            }
        }
    }
}
