/*
 * Holds the one current player as a reactive value, so subscribers see both registration and
 * removal. Registering replaces any previous player. After Dispose, Register and Unregister are
 * ignored, so the disposed property is never written.
 */
using System;
using R3;

namespace BeachChaos.Gameplay.Player
{
    public class PlayerRegistry : IPlayerRegistry, IDisposable
    {
        private readonly ReactiveProperty<IPlayerFacade> _currentPlayer = new ReactiveProperty<IPlayerFacade>(null);
        private bool _isDisposed = false;

        public ReadOnlyReactiveProperty<IPlayerFacade> CurrentPlayer => _currentPlayer;

        public void Register(IPlayerFacade player)
        {
            if (_isDisposed) return;
            _currentPlayer.Value = player;
        }

        public void Unregister()
        {
            if (_isDisposed) return;
            _currentPlayer.Value = null;
        }

        public void Dispose()
        {
            _isDisposed = true;
            _currentPlayer.Dispose();
        }
    }
}
