/*
 * Keeps the list of visitors currently on the beach for other code to read or query by distance.
 * Entries come and go through Register and Unregister, and Dispose empties the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeachChaos.Gameplay.Visitors
{
    /// <summary>
    /// Глобальный реестр активных посетителей на пляже.
    /// </summary>
    public class VisitorRegistry : IVisitorRegistry, System.IDisposable
    {
        private readonly List<VisitorBrain> _activeVisitors = new List<VisitorBrain>();

        public IReadOnlyList<VisitorBrain> ActiveVisitors => _activeVisitors;

        public void Register(VisitorBrain visitor)
        {
            // Null and duplicates are ignored, so registering the same visitor twice leaves one
            // entry.
            if (visitor != null && !_activeVisitors.Contains(visitor))
            {
                _activeVisitors.Add(visitor);
            }
        }

        public void Unregister(VisitorBrain visitor)
        {
            if (visitor != null)
            {
                _activeVisitors.Remove(visitor);
            }
        }

        public void GetVisitorsInRadius(Vector3 center, float radius, List<VisitorBrain> results)
        {
            if (results == null) return;
            // The caller's list is cleared and refilled, so one list can be reused across queries.
            results.Clear();

            // Comparing squared distances avoids a square root. The edge is inclusive: with radius
            // 3, a visitor exactly 3 away (squared distance 9) is returned.
            float radiusSqr = radius * radius;
            for (int i = 0; i < _activeVisitors.Count; i++)
            {
                var visitor = _activeVisitors[i];
                if (visitor != null)
                {
                    float distSqr = (visitor.transform.position - center).sqrMagnitude;
                    if (distSqr <= radiusSqr)
                    {
                        results.Add(visitor);
                    }
                }
            }
        }

        public void Dispose()
        {
            _activeVisitors.Clear();
        }
    }
}
