// Small replacement for UniTask's async method builders (Cysharp.Threading.Tasks.CompilerServices), written from
// its callers in src/: they let `async UniTask`, `async UniTask<T>` and `async UniTaskVoid` methods compile and run.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    /// <summary>Builder of `async UniTask` methods.</summary>
    public struct AsyncUniTaskMethodBuilder
    {
        private UniTaskPromise _promise;
        private Action _moveNext;

        public static AsyncUniTaskMethodBuilder Create() => default;

        public UniTask Task => new UniTask(_promise);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
            => stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult() => _promise?.TrySetResult();

        public void SetException(Exception exception) => (_promise ??= new UniTaskPromise()).TrySetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            _promise ??= new UniTaskPromise();
            StateMachineBox.Await(ref awaiter, ref stateMachine, ref _moveNext);
        }

        /// <summary>
        /// Calls the awaiter's OnCompleted, where UniTask's builder calls UnsafeOnCompleted.
        /// </summary>
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
            => AwaitOnCompleted(ref awaiter, ref stateMachine);
    }

    /// <summary>Builder of `async UniTask&lt;T&gt;` methods.</summary>
    public struct AsyncUniTaskMethodBuilder<T>
    {
        private UniTaskPromise<T> _promise;
        private Action _moveNext;
        private T _result;

        public static AsyncUniTaskMethodBuilder<T> Create() => default;

        public UniTask<T> Task => new UniTask<T>(_promise, _result);

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
            => stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult(T result)
        {
            if (_promise == null)
            {
                _result = result;
            }
            else
            {
                _promise.TrySetResult(result);
            }
        }

        public void SetException(Exception exception) => (_promise ??= new UniTaskPromise<T>()).TrySetException(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            _promise ??= new UniTaskPromise<T>();
            StateMachineBox.Await(ref awaiter, ref stateMachine, ref _moveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
            => AwaitOnCompleted(ref awaiter, ref stateMachine);
    }

    /// <summary>Builder of `async UniTaskVoid` methods: exceptions other than cancellation are logged.</summary>
    public struct AsyncUniTaskVoidMethodBuilder
    {
        private Action _moveNext;

        public static AsyncUniTaskVoidMethodBuilder Create() => default;

        public UniTaskVoid Task => default;

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
            => stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }

        public void SetResult()
        {
        }

        public void SetException(Exception exception)
        {
            if (!(exception is OperationCanceledException))
            {
                Debug.LogException(exception);
            }
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
            => StateMachineBox.Await(ref awaiter, ref stateMachine, ref _moveNext);

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
            => AwaitOnCompleted(ref awaiter, ref stateMachine);
    }

    /// <summary>Boxes a suspended state machine once and hooks its MoveNext to an awaiter.</summary>
    internal static class StateMachineBox
    {
        /// <summary>Foreign awaiters (Task, ...) may resume on another thread: their continuation is sent to the game thread.</summary>
        internal static void Await<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine, ref Action moveNext)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            if (moveNext == null)
            {
                // The builder's fields are set before the copy, so the boxed machine carries them.
                var box = new Box<TStateMachine>();
                moveNext = box.MoveNext;
                box.StateMachine = stateMachine;
            }
            awaiter.OnCompleted(awaiter is IGameThreadAwaiter ? moveNext : UniTaskLoop.OnGameThread(moveNext));
        }

        /// <summary>Heap home of a suspended state machine.</summary>
        private sealed class Box<TStateMachine> where TStateMachine : IAsyncStateMachine
        {
            public TStateMachine StateMachine;

            public void MoveNext() => StateMachine.MoveNext();
        }
    }
}
