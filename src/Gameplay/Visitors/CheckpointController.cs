/*
 * Runs the gate every frame. While spawning is on and nobody is incoming, it waits SpawnInterval
 * seconds, then instantiates one visitor from a random archetype through the container, disables
 * its brain and walks it to the waiting point. The player then allows it, which records the ticket
 * sale and starts its brain with beach spots, or rejects it, which walks it to the reject exit.
 * Tick also destroys rejected visitors once they reach the exit and admitted ones once they have
 * switched themselves off.
 */
using System.Collections.Generic;
using BeachChaos.Gameplay.Audit;
using BeachChaos.Gameplay.Rules;
using UnityEngine;
using UnityEngine.AI;
using Zenject;

namespace BeachChaos.Gameplay.Visitors
{
    /// <summary>
    /// Пропускной пункт: while spawning is enabled, brings visitors in one at a time to the gate's
    /// waiting point. The visitor's brain stays disabled until it is admitted, so it does not
    /// update before Initialize.
    /// </summary>
    public class CheckpointController : ITickable
    {
        private readonly DiContainer _container;
        private readonly IBeachRegulationService _regulationService;
        private readonly IBeachAuditService _auditService;
        private readonly CheckpointConfigSO _config;

        /// <summary>
        /// Visitors the controller still owns and will destroy later; each leaves the gate slot and
        /// enters exactly one of these lists.
        /// </summary>
        private readonly List<VisitorBrain> _admitted = new List<VisitorBrain>();
        private readonly List<VisitorBrain> _rejected = new List<VisitorBrain>();

        private CheckpointView _view;
        private bool _isSpawningEnabled;
        /// <summary>
        /// Reset to zero on every allow, reject and toggle, and frozen while a visitor is incoming,
        /// so the interval counts from the last gate decision: with the default 8 seconds, a
        /// visitor rejected at 20 s brings the next one at about 28 s.
        /// </summary>
        private float _spawnTimer;
        private VisitorBrain _incoming;
        /// <summary>
        /// Archetype picked for the incoming visitor; it gives the ticket bonus, the agent's speed
        /// and the config passed to Initialize.
        /// </summary>
        private VisitorConfigSO _incomingConfig;

        public CheckpointController(
            DiContainer container,
            IBeachRegulationService regulationService,
            IBeachAuditService auditService,
            [InjectOptional] CheckpointConfigSO config = null)
        {
            _container = container;
            _regulationService = regulationService;
            _auditService = auditService;
            _config = config;
        }

        /// <summary>
        /// The incoming visitor counts as waiting once it has reached the waiting point.
        /// </summary>
        public bool HasWaitingVisitor => _incoming != null && HasArrived(_incoming);

        public void SetView(CheckpointView view)
        {
            _view = view;
        }

        public int GetWaitingVisitorTicketPrice()
        {
            // Example: a base price of 10 and an archetype bonus of 5 gives 15; with no archetype
            // the base price alone is charged.
            int bonus = _incomingConfig != null ? _incomingConfig.TicketPriceBonus : 0;
            return _regulationService.GetBaseTicketPrice() + bonus;
        }

        public void AllowCurrentVisitor()
        {
            if (!HasWaitingVisitor) return;

            // Allow returns early until the visitor has reached the waiting point, so a sale is
            // only recorded for a visitor actually standing at the gate.
            _auditService.RegisterTicketSale(GetWaitingVisitorTicketPrice());

            var visitor = _incoming;
            _incoming = null;
            _spawnTimer = 0f;
            _admitted.Add(visitor);

            // The brain is enabled and initialised in the same call, so its first Update already
            // has its config, relax spot, water spot and exit position.
            visitor.enabled = true;
            visitor.Initialize(_incomingConfig, _view.GetRandomRelaxSpot(), _view.GetRandomWaterSpot(), _view.SpawnPoint.position);
        }

        public void RejectCurrentVisitor()
        {
            // Unlike Allow, Reject works while the visitor is still walking to the gate, which is
            // what lets turning spawning off clear the gate.
            if (_incoming == null) return;

            var visitor = _incoming;
            _incoming = null;
            _spawnTimer = 0f;
            _rejected.Add(visitor);
            WalkTo(visitor, _view.RejectExitPoint.position);
        }

        /// <summary>
        /// Turning spawning off also sends away whoever is walking to the gate or waiting there.
        /// </summary>
        public void SetSpawningEnabled(bool isEnabled)
        {
            _isSpawningEnabled = isEnabled;
            _spawnTimer = 0f;

            if (!isEnabled)
                RejectCurrentVisitor();
        }

        public void Tick()
        {
            // Rejected visitors are removed at the exit; admitted ones once they have left the
            // beach and switched themselves off.
            for (int i = _rejected.Count - 1; i >= 0; i--)
            {
                // Iterating backwards keeps the remaining indices valid as entries are removed; a
                // visitor already destroyed elsewhere shows as null and is just dropped.
                if (_rejected[i] == null || HasArrived(_rejected[i]))
                    Remove(_rejected, i);
            }

            for (int i = _admitted.Count - 1; i >= 0; i--)
            {
                if (_admitted[i] == null || !_admitted[i].gameObject.activeSelf)
                    Remove(_admitted, i);
            }

            // Spawning stops while a visitor is incoming, so there is never more than one at the
            // gate, and needs both a view and a config.
            if (!_isSpawningEnabled || _incoming != null || _view == null || _config == null)
                return;

            _spawnTimer += Time.deltaTime;
            if (_spawnTimer >= _config.SpawnInterval)
            {
                _spawnTimer = 0f;
                SpawnVisitor();
            }
        }

        private void SpawnVisitor()
        {
            // Without a prefab or archetypes nothing is spawned and the timer has already been
            // reset, so the next try comes one full interval later.
            if (_config.VisitorPrefab == null || _config.Archetypes == null || _config.Archetypes.Length == 0)
                return;

            // The integer Random.Range excludes its maximum, so the index stays within the
            // archetype array.
            _incomingConfig = _config.Archetypes[Random.Range(0, _config.Archetypes.Length)];
            _incoming = _container.InstantiatePrefabForComponent<VisitorBrain>(_config.VisitorPrefab);
            // Switched off right after instantiation so the brain does not update before it is
            // admitted and initialised.
            _incoming.enabled = false;
            _incoming.transform.position = _view.SpawnPoint.position;

            var agent = _incoming.GetComponent<NavMeshAgent>();
            if (agent != null && _incomingConfig != null)
                agent.speed = _incomingConfig.MoveSpeed;

            WalkTo(_incoming, _view.WaitingPoint.position);
        }

        private static void WalkTo(VisitorBrain visitor, Vector3 point)
        {
            var agent = visitor.GetComponent<NavMeshAgent>();
            if (agent != null)
                agent.SetDestination(point);
        }

        private static bool HasArrived(VisitorBrain visitor)
        {
            var agent = visitor.GetComponent<NavMeshAgent>();
            // A visitor without an agent counts as arrived at once; with one, pathPending is
            // checked first because remainingDistance is not valid until the path is computed.
            return agent == null || (!agent.pathPending && agent.remainingDistance <= agent.stoppingDistance);
        }

        private static void Remove(List<VisitorBrain> visitors, int index)
        {
            // Destroys the GameObject if it still exists, then drops the entry either way.
            if (visitors[index] != null)
                Object.Destroy(visitors[index].gameObject);
            visitors.RemoveAt(index);
        }
    }
}
