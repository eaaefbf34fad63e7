/*
 * Wraps a NavMeshAgent so visitor code can steer it without checking the agent itself. Every call
 * tolerates a missing agent or one that is off the NavMesh: it either does nothing or, for
 * HasReachedDestination, reports arrival.
 */
using UnityEngine;
using UnityEngine.AI;

namespace BeachChaos.Gameplay.Visitors
{
    public class VisitorNavigator
    {
        private readonly NavMeshAgent _agent;

        public bool IsOnNavMesh => _agent != null && _agent.isOnNavMesh;

        public VisitorNavigator(NavMeshAgent agent)
        {
            _agent = agent;
        }

        public void SetSpeed(float speed)
        {
            if (_agent != null) _agent.speed = speed;
        }

        public void SetStoppingDistance(float distance)
        {
            if (_agent != null) _agent.stoppingDistance = distance;
        }

        public void MoveTo(Vector3 position)
        {
            if (_agent != null && _agent.isOnNavMesh)
            {
                // Snaps the target to the nearest NavMesh point within 6 units; if none is found,
                // the raw position is still passed to the agent.
                if (NavMesh.SamplePosition(position, out var hit, 6f, NavMesh.AllAreas))
                {
                    position = hit.position;
                }
                // This clears a pause left by Stop, which would otherwise keep the agent from
                // following the new destination.
                _agent.isStopped = false;
                _agent.SetDestination(position);
            }
        }

        public void Stop()
        {
            if (_agent != null && _agent.isOnNavMesh)
            {
                _agent.isStopped = true;
            }
        }

        public bool HasReachedDestination()
        {
            // A missing or off-mesh agent counts as arrived, so callers waiting for arrival move
            // on.
            if (_agent == null || !_agent.isOnNavMesh) return true;
            // While the path is still being computed, remainingDistance is not yet meaningful.
            if (_agent.pathPending) return false;
            if (_agent.remainingDistance <= _agent.stoppingDistance) return true;

            // На случай если путь вычислен, но агент упёрся в препятствие или NavMesh границу, не обозначив isStopped
            if (_agent.hasPath)
            {
                // This branch accepts a speed under 0.2 (0.04 is its square) within one unit
                // beyond the stopping distance. For example, with stoppingDistance 0.5, an agent
                // 1.3 away crawling at 0.1 counts as arrived.
                if (_agent.velocity.sqrMagnitude < 0.04f && _agent.remainingDistance <= _agent.stoppingDistance + 1.0f)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
