// Small replacement for UniTask's Unity and DOTween integration (Cysharp.Threading.Tasks), written from its callers
// in src/: UniTask views of an AsyncOperation and a Tween.
using System.Threading;
using DG.Tweening;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    /// <summary>What cancelling a tween's await does; src uses Kill: kill the tween, the await throws OperationCanceledException.</summary>
    public enum TweenCancelBehaviour
    {
        Kill
    }

    /// <summary>UniTask views of AsyncOperation and Tween.</summary>
    public static class UnityAsyncExtensions
    {
        /// <summary>Completes when the operation's `completed` event fires (at once if already done).</summary>
        public static UniTask ToUniTask(this AsyncOperation asyncOperation)
        {
            if (asyncOperation.isDone)
            {
                return UniTask.CompletedTask;
            }
            var promise = new UniTaskPromise();
            asyncOperation.completed += _ => promise.TrySetResult();
            return new UniTask(promise);
        }

        /// <summary>
        /// Completes when the tween ends or is killed; if the token is cancelled, the tween is killed at the next tween
        /// phase (or when killed earlier) and the await throws OperationCanceledException.
        /// </summary>
        public static UniTask ToUniTask(this Tween tween, TweenCancelBehaviour tweenCancelBehaviour = TweenCancelBehaviour.Kill,
            CancellationToken cancellationToken = default)
        {
            var promise = new UniTaskPromise();
            if (cancellationToken.IsCancellationRequested)
            {
                tween.Kill();
                promise.TrySetCanceled(cancellationToken);
            }
            else if (!tween.IsActive())
            {
                promise.TrySetResult();
            }
            else
            {
                tween.KillToken = cancellationToken;
                tween.Killed += () =>
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        promise.TrySetCanceled(cancellationToken);
                    }
                    else
                    {
                        promise.TrySetResult();
                    }
                };
            }
            return new UniTask(promise);
        }
    }
}
