/*
 * Holds the player's coin balance as a reactive value. The starting amount comes from an optional
 * config asset, defaults to zero and is clamped so it is never negative.
 */
using System;
using R3;
using UnityEngine;
using Zenject;

namespace BeachChaos.Gameplay.Inventory
{
    [CreateAssetMenu(fileName = "WalletConfig", menuName = "BeachChaos/Economy/Wallet Config")]
    public class WalletConfigSO : ScriptableObject
    {
        public int StartingCoins;
    }

    public class WalletService : IWalletService, IDisposable
    {
        private readonly ReactiveProperty<int> _coins;

        public WalletService([InjectOptional] WalletConfigSO config = null)
        {
            int startCoins = config is not null ? config.StartingCoins : 0;
            _coins = new ReactiveProperty<int>(Mathf.Max(0, startCoins));
        }

        public ReadOnlyReactiveProperty<int> Coins => _coins;

        public void AddCoins(int amount)
        {
            if (amount > 0)
            {
                _coins.Value += amount;
            }
        }

        /// <summary>
        /// All or nothing: it spends only if the balance covers the amount, and rejects
        /// non-positive amounts.
        /// </summary>
        public bool TrySpend(int amount)
        {
            if (amount <= 0 || _coins.Value < amount)
                return false;

            _coins.Value -= amount;
            return true;
        }

        /// <summary>
        /// Unlike TrySpend, this always succeeds and clamps at zero: with 5 coins, deducting 8
        /// leaves 0.
        /// </summary>
        public void DeductCoins(int amount)
        {
            if (amount > 0)
            {
                _coins.Value = Mathf.Max(0, _coins.Value - amount);
            }
        }

        public void Dispose()
        {
            _coins.Dispose();
        }
    }
}
