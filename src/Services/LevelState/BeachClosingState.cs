/*
 * Turns off visitor spawning when the beach closes and tells each non-null visitor that is active
 * at that moment to leave the beach. Exiting the state does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using Cysharp.Threading.Tasks;
using System.Threading;
using BeachChaos.Core.StateMachine;
using BeachChaos.Gameplay.Visitors;

namespace BeachChaos.Services.LevelState
{
    public class BeachClosingState : IState
    {
        private readonly CheckpointController _checkpointController;
        private readonly IVisitorRegistry _visitorRegistry;

        public BeachClosingState(CheckpointController checkpointController, IVisitorRegistry visitorRegistry)
        {
            _checkpointController = checkpointController;
            _visitorRegistry = visitorRegistry;
        }

        public UniTask EnterAsync(CancellationToken ct = default)
        {
            // Spawning is stopped before the sweep, so no new visitor can appear after the
            // snapshot below and stay on the beach. The null-conditional calls let the state run
            // without a controller or registry.
            _checkpointController?.SetSpawningEnabled(false);
            if (_visitorRegistry?.ActiveVisitors != null)
            {
                // The loop runs over a copy, so it is unaffected if LeaveBeach changes
                // ActiveVisitors while it runs.
                var visitors = new List<VisitorBrain>(_visitorRegistry.ActiveVisitors);
                for (int i = 0; i < visitors.Count; i++)
                {
                    if (visitors[i] != null)
                    {
                        visitors[i].LeaveBeach();
                    }
                }
            }
            return UniTask.CompletedTask;
        }

        public UniTask ExitAsync(CancellationToken ct = default)
        {
            return UniTask.CompletedTask;
        }
    }
}
