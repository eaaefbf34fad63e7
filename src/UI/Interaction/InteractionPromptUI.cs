using UnityEngine;
using TMPro;
using Zenject;
using R3;
using BeachChaos.Gameplay.Player.Controllers;

namespace BeachChaos.UI.Interaction
{
    /// <summary>
    /// Fades an interaction prompt in when the player's current target offers one and out
    /// otherwise, showing that target's prompt text. The target subscription only sets a goal
    /// alpha; Update eases the CanvasGroup toward it every frame.
    /// </summary>
    public class InteractionPromptUI : MonoBehaviour, System.IDisposable
    {
        [SerializeField] private TextMeshProUGUI _promptText;
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private float _fadeSpeed = 8f;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private PlayerInteractionController _interactionController;
        /// <summary>
        /// Goal opacity: 1 while a prompt is available, 0 otherwise.
        /// </summary>
        private float _targetAlpha;

        [Inject]
        public void Construct(PlayerInteractionController interactionController)
        {
            _interactionController = interactionController;

            _interactionController.CurrentTarget
                .Subscribe(OnTargetChanged)
                .AddTo(_disposables);

            _canvasGroup.alpha = 0f;
        }

        private void OnTargetChanged(Gameplay.Interaction.IInteractable target)
        {
            if (target != null && target.IsPromptAvailable)
            {
                // The text is left unchanged when hiding, so the last prompt stays readable while
                // it fades out.
                _promptText.text = target.PromptText;
                _targetAlpha = 1f;
            }
            else
            {
                _targetAlpha = 0f;
            }
        }

        private void Update()
        {
            // Each frame closes a fraction deltaTime * fadeSpeed of the remaining gap. At 60 fps
            // and a speed of 8, that is about 13% per frame, so alpha approaches the target
            // gradually. If that fraction reaches 1, Lerp clamps it and alpha jumps straight to
            // the target.
            _canvasGroup.alpha = Mathf.Lerp(_canvasGroup.alpha, _targetAlpha, Time.deltaTime * _fadeSpeed);
        }

        private void OnDestroy()
        {
            Dispose();
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
