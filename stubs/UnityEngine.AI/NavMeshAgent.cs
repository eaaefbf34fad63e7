// Stand-in for Unity's NavMeshAgent, NavMesh, NavMeshHit and ObstacleAvoidanceType
// (UnityEngine.AI): the nav mesh is the flat ground at y = 0 and agents walk straight to their
// destination at their speed, once per fixed step.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    /// <summary>Quality of local avoidance; kept only.</summary>
    public enum ObstacleAvoidanceType
    {
        HighQualityObstacleAvoidance = 4,
    }

    /// <summary>Result of a nav mesh query.</summary>
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    /// <summary>The nav mesh: the whole plane y = 0.</summary>
    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>The ground point under or over sourcePosition, if it lies within maxDistance.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            bool found = Math.Abs(sourcePosition.y) <= maxDistance;
            hit = new NavMeshHit { position = found ? new Vector3(sourcePosition.x, 0f, sourcePosition.z) : Vector3.zero };
            return found;
        }
    }

    /// <summary>
    /// Walks its GameObject in a straight line over the ground toward the destination at speed,
    /// facing where it goes, and stops within stoppingDistance. Paths are ready at once.
    /// </summary>
    public sealed class NavMeshAgent : Behaviour
    {
        private static readonly List<NavMeshAgent> _agents = new List<NavMeshAgent>();
        private Vector3 _destination;

        static NavMeshAgent()
        {
            Engine.PhysicsPhase += () =>
            {
                foreach (NavMeshAgent agent in _agents.ToArray())
                {
                    if (agent != null && agent.isActiveAndEnabled)
                    {
                        agent.Walk(Time.fixedDeltaTime);
                    }
                }
            };
            Engine.Resetting += _agents.Clear;
        }

        [field: SerializeField]
        public float speed { get; set; } = 3.5f;

        [field: SerializeField]
        public float stoppingDistance { get; set; }

        [field: SerializeField]
        public int avoidancePriority { get; set; } = 50;

        [field: SerializeField]
        public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;

        public bool isStopped { get; set; }

        public bool hasPath { get; private set; }

        public bool pathPending => false;

        public bool isOnNavMesh => isActiveAndEnabled;

        public Vector3 velocity { get; private set; }

        public float remainingDistance => hasPath ? Flat(_destination - transform.position).magnitude : 0f;

        public bool SetDestination(Vector3 target)
        {
            _destination = new Vector3(target.x, 0f, target.z);
            hasPath = true;
            return true;
        }

        internal override void OnEngineAwake() => _agents.Add(this);

        internal override void OnEngineDestroy() => _agents.Remove(this);

        private static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0f, v.z);

        private void Walk(float dt)
        {
            Vector3 position = Flat(transform.position);
            Vector3 to = _destination - position;
            float distance = to.magnitude;
            velocity = Vector3.zero;
            if (hasPath && !isStopped && distance > stoppingDistance)
            {
                Vector3 dir = to / distance;
                float step = Math.Min(speed * dt, distance - stoppingDistance);
                position += dir * step;
                velocity = dir * (step / dt);
                transform.rotation = Quaternion.Euler(0f, MathF.Atan2(dir.x, dir.z) * (180f / MathF.PI), 0f);
                hasPath = distance - step > 1e-4f;
            }
            transform.position = position;
        }
    }
}
