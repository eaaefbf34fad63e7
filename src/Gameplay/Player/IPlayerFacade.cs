/*
 * Single access point to one player's view, inventory, interaction and tool controllers, and
 * amenity service.
 */
using BeachChaos.Gameplay.Inventory;
using BeachChaos.Gameplay.Player.Controllers;
using BeachChaos.Gameplay.Tools;
using BeachChaos.Gameplay.Visitors;

namespace BeachChaos.Gameplay.Player
{
    public interface IPlayerFacade
    {
        PlayerView View { get; }
        IInventoryService Inventory { get; }
        PlayerInteractionController Interaction { get; }
        PlayerToolController Tools { get; }
        IBeachAmenityService Amenities { get; }
    }
}
