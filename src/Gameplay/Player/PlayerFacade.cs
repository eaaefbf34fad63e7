/*
 * Bundles the player's view, inventory, interaction and tool controllers, and the optional amenity
 * service, into one object. On initialize it publishes itself to the player registry, and on
 * dispose it clears the registry, so other systems reach the current player through the registry.
 */
using UnityEngine;
using Zenject;
using BeachChaos.Gameplay.Inventory;
using BeachChaos.Gameplay.Player.Controllers;
using BeachChaos.Gameplay.Tools;
using BeachChaos.Gameplay.Visitors;

namespace BeachChaos.Gameplay.Player
{
    /// <summary>
    /// Главный фасад игрока. Связывает частное View, Инвентарь и Контроллеры.
    /// </summary>
    public class PlayerFacade : IPlayerFacade, IInitializable, System.IDisposable
    {
        private readonly IPlayerRegistry _registry;

        public PlayerView View { get; }
        public IInventoryService Inventory { get; }
        public PlayerInteractionController Interaction { get; }
        public PlayerToolController Tools { get; }
        public IBeachAmenityService Amenities { get; }

        public PlayerFacade(
            IPlayerRegistry registry,
            PlayerView view,
            IInventoryService inventory,
            PlayerInteractionController interaction,
            PlayerToolController tools,
            [InjectOptional] IBeachAmenityService amenities = null)
        {
            _registry = registry;
            View = view;
            Inventory = inventory;
            Interaction = interaction;
            Tools = tools;
            // Null when no amenity service is bound.
            Amenities = amenities;
        }

        public void Initialize()
        {
            _registry.Register(this);
        }

        public void Dispose()
        {
            // Unregister takes no argument and clears whichever player is registered at that
            // moment.
            _registry.Unregister();
        }
    }
}
