// Small replacement for UniTask's UniTask, UniTask<T>, UniTaskVoid and PlayerLoopTiming (Cysharp.Threading.Tasks),
// written from its callers in src/: one game thread, continuations run when their source completes.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    /// <summary>Frame phase a Yield resumes in (fixed steps, after Update).</summary>
    public enum PlayerLoopTiming
    {
        FixedUpdate,
        Update
    }

    /// <summary>An awaitable without result; the default value is already completed.</summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        private readonly UniTaskPromise _source;

        internal UniTask(UniTaskPromise source)
        {
            _source = source;
        }

        public static UniTask CompletedTask => default;

        public Awaiter GetAwaiter() => new Awaiter(_source);

        /// <summary>Runs on without being awaited; errors other than cancellation are logged.</summary>
        public void Forget() => UniTaskPromise.Forget(_source);

        /// <summary>Completes after Update once the frames after this call have added up the delay in (unscaled) game time.</summary>
        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, CancellationToken cancellationToken = default)
        {
            double elapsed = 0;
            double duration = delayTimeSpan.TotalSeconds - 1e-6;
            return UniTaskLoop.Wait(PlayerLoopTiming.Update, cancellationToken,
                () => (elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime) >= duration);
        }

        /// <summary>Completes at the given phase of the next frame (or the next fixed step).</summary>
        public static UniTask Yield(PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            return UniTaskLoop.Wait(timing, cancellationToken, null);
        }

        /// <summary>Awaiter of a UniTask.</summary>
        public readonly struct Awaiter : ICriticalNotifyCompletion, IGameThreadAwaiter
        {
            private readonly UniTaskPromise _source;

            internal Awaiter(UniTaskPromise source)
            {
                _source = source;
            }

            public bool IsCompleted => _source == null || _source.IsCompleted;

            public void GetResult() => _source?.GetResult();

            public void OnCompleted(Action continuation) => _source.OnCompleted(continuation);

            public void UnsafeOnCompleted(Action continuation) => _source.OnCompleted(continuation);
        }
    }

    /// <summary>An awaitable with a result.</summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        private readonly UniTaskPromise<T> _source;
        private readonly T _result;

        internal UniTask(UniTaskPromise<T> source, T result)
        {
            _source = source;
            _result = result;
        }

        public Awaiter GetAwaiter() => new Awaiter(this);

        /// <summary>Runs on without being awaited; errors other than cancellation are logged.</summary>
        public void Forget() => UniTaskPromise.Forget(_source);

        /// <summary>Awaiter of a UniTask&lt;T&gt;.</summary>
        public readonly struct Awaiter : ICriticalNotifyCompletion, IGameThreadAwaiter
        {
            private readonly UniTask<T> _task;

            internal Awaiter(UniTask<T> task)
            {
                _task = task;
            }

            public bool IsCompleted => _task._source == null || _task._source.IsCompleted;

            public T GetResult() => _task._source == null ? _task._result : _task._source.GetResult();

            public void OnCompleted(Action continuation) => _task._source.OnCompleted(continuation);

            public void UnsafeOnCompleted(Action continuation) => _task._source.OnCompleted(continuation);
        }
    }

    /// <summary>Return type of fire-and-forget async methods; the builder logs their errors.</summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget()
        {
        }
    }

    /// <summary>Marks awaiters whose continuations already run on the game thread.</summary>
    internal interface IGameThreadAwaiter
    {
    }
}
