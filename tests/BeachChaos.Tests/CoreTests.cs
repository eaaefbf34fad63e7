/*
 * Exercises the state machine and the simple pool directly, on top of the GameTest base, which
 * still starts a game and collects logged errors. The state test registers two logging states and
 * makes the first one's enter switch to the second, so a single outer switch produces a nested
 * exit and enter whose order the shared log records. The pool test counts factory calls to tell
 * when the pool creates an item and when it reuses a released one.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BeachChaos.Core.Pooling;
using BeachChaos.Core.StateMachine;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace BeachChaos.Tests
{
    /// <summary>
    /// The rules the states and pools of every part rest on.
    /// </summary>
    public class CoreTests : GameTest
    {
        private class Machine : StateMachine
        {
            /// <summary>
            /// Exposes the protected RegisterState so the test can register states from outside the
            /// subclass.
            /// </summary>
            public void Register<TState>(TState state) where TState : IBaseState => RegisterState(state);
        }

        /// <summary>
        /// Every enter and exit logs the concrete class name, so the log shows the order the
        /// machine calls them in; the payload overload logs the payload itself, which tells the two
        /// enter paths apart.
        /// </summary>
        private class Step : IState, IPayloadedState<string>
        {
            public readonly List<string> Log;
            /// <summary>
            /// Runs after the plain enter is logged, and its task is what EnterAsync returns, so
            /// the machine awaits whatever the hook does, including a nested switch.
            /// </summary>
            public Func<UniTask> OnEnter = () => UniTask.CompletedTask;

            public Step(List<string> log) { Log = log; }
            public UniTask EnterAsync(CancellationToken ct = default) { Log.Add("enter " + GetType().Name); return OnEnter(); }
            public UniTask EnterAsync(string payload, CancellationToken ct = default) { Log.Add("enter " + payload); return UniTask.CompletedTask; }
            public UniTask ExitAsync(CancellationToken ct = default) { Log.Add("exit " + GetType().Name); return UniTask.CompletedTask; }
        }

        private class First : Step { public First(List<string> log) : base(log) { } }
        private class Second : Step { public Second(List<string> log) : base(log) { } }

        [Fact]
        public async Task StateMachine_ExitsThenEnters_AllowsASwitchFromAnEnter_RefusesAnUnregisteredState()
        {
            var log = new List<string>();
            var machine = new Machine();
            var first = new First(log);
            var second = new Second(log);
            machine.Register(first);
            machine.Register(second);
            // First's enter starts a switch to Second from inside the switch to First, so the
            // outer await ends only after First has been exited and Second entered.
            first.OnEnter = () => machine.SwitchStateAsync<Second>();

            Assert.Null(machine.CurrentState.CurrentValue);
            await machine.SwitchStateAsync<First>();
            Assert.Same(second, machine.CurrentState.CurrentValue);
            // A payload switch into the already current Second still exits it first, then enters
            // with the payload, which gives the last two log entries.
            await machine.SwitchStateAsync<Second, string>("payload");

            Assert.Equal(new[] { "enter First", "exit First", "enter Second", "exit Second", "enter payload" }, log);
            // A fresh machine with nothing registered throws InvalidOperationException instead of
            // switching.
            await Assert.ThrowsAsync<InvalidOperationException>(async () => await new Machine().SwitchStateAsync<First>());
        }

        private class Pooled : MonoBehaviour, IPoolable
        {
            public int Spawns;
            public int Despawns;
            public void OnSpawn() => Spawns++;
            public void OnDespawn() => Despawns++;
        }

        [Fact]
        public void SimplePool_MakesItsCapacityInactive_ReusesFreeItems_IgnoresForeignAndRepeatedReleases()
        {
            var parent = new GameObject("Pool").transform;
            int made = 0;
            // With capacity 2 the constructor calls the factory twice up front and parents both
            // items, inactive, under the pool transform.
            var pool = new SimplePool<Pooled>(() => { made++; return new GameObject("Item").AddComponent<Pooled>(); }, parent, 2);
            Assert.Equal(2, made);
            Assert.Equal(2, parent.childCount);
            Assert.False(parent.GetChild(0).gameObject.activeSelf);

            var a = pool.Get();
            var b = pool.Get();
            // The third Get finds no free item, so the factory runs a third time.
            var c = pool.Get();
            Assert.Equal(3, made);
            Assert.True(a.gameObject.activeSelf && a.Spawns == 1);

            var foreign = new GameObject("Foreign").AddComponent<Pooled>();
            // The foreign item never came from this pool, so it stays active and gets no
            // OnDespawn; the repeated release of a is ignored as well, so its Despawns stays at 1.
            pool.Release(foreign);
            pool.Release(a);
            pool.Release(a);
            Assert.True(foreign.gameObject.activeSelf && foreign.Despawns == 0);
            Assert.Equal(1, a.Despawns);
            Assert.False(a.gameObject.activeSelf);

            pool.ReleaseAll();
            Assert.False(b.gameObject.activeSelf || c.gameObject.activeSelf);
            // After ReleaseAll every item is free again, so this Get reuses one and made stays at
            // 3.
            pool.Get();
            Assert.Equal(3, made);
        }
    }
}
