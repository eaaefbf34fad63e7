// Small replacement for UniTask's completion sources (Cysharp.Threading.Tasks), written from its callers in src/:
// the shared state behind a pending UniTask.
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    /// <summary>Completion state of a pending UniTask; continuations run synchronously on completion.</summary>
    internal class UniTaskPromise
    {
        private Action _continuation;
        private ExceptionDispatchInfo _error;

        public bool IsCompleted { get; private set; }

        public bool TrySetResult() => Complete(null);

        public bool TrySetException(Exception exception) => Complete(ExceptionDispatchInfo.Capture(exception));

        public bool TrySetCanceled(CancellationToken token) => TrySetException(new OperationCanceledException(token));

        public void OnCompleted(Action continuation)
        {
            if (IsCompleted)
            {
                continuation();
            }
            else
            {
                // Continuations are chained with += and GetResult leaves the state as it is, so in
                // this stub one task can be awaited any number of times, unlike the task of a real
                // async UniTask method, which may be awaited only once.
                _continuation += continuation;
            }
        }

        public void GetResult() => _error?.Throw();

        internal static void Forget(UniTaskPromise promise)
        {
            promise?.OnCompleted(() =>
            {
                try
                {
                    promise.GetResult();
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            });
        }

        private bool Complete(ExceptionDispatchInfo error)
        {
            if (IsCompleted)
            {
                return false;
            }
            IsCompleted = true;
            _error = error;
            Action continuation = _continuation;
            _continuation = null;
            continuation?.Invoke();
            return true;
        }
    }

    /// <summary>Completion state of a pending UniTask&lt;T&gt;.</summary>
    internal sealed class UniTaskPromise<T> : UniTaskPromise
    {
        private T _result;

        public bool TrySetResult(T result)
        {
            if (IsCompleted)
            {
                return false;
            }
            _result = result;
            return TrySetResult();
        }

        public new T GetResult()
        {
            base.GetResult();
            return _result;
        }
    }
}
