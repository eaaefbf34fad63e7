/*
 * Two contracts: a registry of active visitors that fills a caller-supplied list with those inside
 * a radius, and an amenity service with a reactive level and an upgrade call.
 */
using R3;
using System.Collections.Generic;
using UnityEngine;

namespace BeachChaos.Gameplay.Visitors
{
    public interface IVisitorRegistry
    {
        IReadOnlyList<VisitorBrain> ActiveVisitors { get; }
        
        void Register(VisitorBrain visitor);
        void Unregister(VisitorBrain visitor);
        
        // Для поиска посетителей в радиусе
        void GetVisitorsInRadius(Vector3 center, float radius, List<VisitorBrain> results);
    }

    public interface IBeachAmenityService
    {
        ReadOnlyReactiveProperty<int> Level { get; }
        
        void Upgrade();
    }
}
