// Small replacement for UniTask's PlayerLoopHelper (Cysharp.Threading.Tasks), written from its callers in src/:
// runs pending Yield/Delay work in the engine's frame phases.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// Pending waits per phase: fixed steps (Engine.PhysicsPhase) and after Update (Engine.AfterUpdate).
    /// A wait never completes in the frame (or fixed step) it was made in.
    /// Continuations that arrive from other threads are run at the next AfterUpdate.
    /// </summary>
    internal static class UniTaskLoop
    {
        private static readonly List<Func<bool>>[] _loops = { new List<Func<bool>>(), new List<Func<bool>>() };
        private static readonly ConcurrentQueue<Action> _posted = new ConcurrentQueue<Action>();
        private static long _fixedSteps;
        private static int _gameThread = Environment.CurrentManagedThreadId;

        static UniTaskLoop()
        {
            Engine.PhysicsPhase += () =>
            {
                _fixedSteps++;
                Tick(0);
            };
            Engine.AfterUpdate += () =>
            {
                _gameThread = Environment.CurrentManagedThreadId;
                while (_posted.TryDequeue(out Action action))
                {
                    Run(action);
                }
                Tick(1);
            };
            Engine.Resetting += () =>
            {
                foreach (List<Func<bool>> loop in _loops)
                {
                    loop.Clear();
                }
                _posted.Clear();
            };
        }

        /// <summary>A task that completes at a later tick of the timing's phase once isDone (if any) says so.</summary>
        internal static UniTask Wait(PlayerLoopTiming timing, CancellationToken token, Func<bool> isDone)
        {
            var promise = new UniTaskPromise();
            if (token.IsCancellationRequested)
            {
                promise.TrySetCanceled(token);
                return new UniTask(promise);
            }
            int loop = (int)timing;
            long stamp = Stamp(loop);
            _loops[loop].Add(() =>
            {
                if (token.IsCancellationRequested)
                {
                    promise.TrySetCanceled(token);
                    return false;
                }
                if (Stamp(loop) == stamp || (isDone != null && !isDone()))
                {
                    return true;
                }
                promise.TrySetResult();
                return false;
            });
            return new UniTask(promise);
        }

        internal static Action OnGameThread(Action action) => () =>
        {
            if (Environment.CurrentManagedThreadId == _gameThread)
            {
                action();
            }
            else
            {
                _posted.Enqueue(action);
            }
        };

        private static long Stamp(int loop) => loop == 0 ? _fixedSteps : Engine.FrameCount;

        private static void Tick(int loop)
        {
            List<Func<bool>> items = _loops[loop];
            int kept = 0;
            for (int i = 0; i < items.Count; i++)
            {
                Func<bool> item = items[i];
                bool keep;
                try
                {
                    keep = item();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    keep = false;
                }
                if (keep && kept < items.Count)
                {
                    items[kept++] = item;
                }
            }
            if (kept < items.Count)
            {
                items.RemoveRange(kept, items.Count - kept);
            }
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
