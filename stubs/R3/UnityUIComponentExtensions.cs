// Stand-in for R3's Unity extension Button.OnClickAsObservable (R3.Unity), built on the R3 package.
using UnityEngine.Events;
using UnityEngine.UI;

namespace R3
{
    /// <summary>Observables over uGUI events.</summary>
    public static class UnityUIComponentExtensions
    {
        /// <summary>
        /// Emits on every click; each subscription adds its own onClick listener and removes it when
        /// disposed. Completes when the button is destroyed.
        /// </summary>
        public static Observable<Unit> OnClickAsObservable(this Button button)
        {
            return Observable.FromEvent<UnityAction>(
                h => new UnityAction(h),
                h => button.onClick.AddListener(h),
                h => button.onClick.RemoveListener(h),
                button.destroyCancellationToken);
        }
    }
}
