/*
 * Exposes the current player reactively, with calls to register and unregister a player.
 */
using R3;

namespace BeachChaos.Gameplay.Player
{
    public interface IPlayerRegistry
    {
        ReadOnlyReactiveProperty<IPlayerFacade> CurrentPlayer { get; }
        void Register(IPlayerFacade player);
        void Unregister();
    }
}
