/*
 * Keeps a running tally of one beach day: ticket sales and fines raise TodayRevenue and credit the
 * wallet at once, while injuries, drownings and rage quits only raise TodayPenalties by a
 * per-event amount. At day's end GenerateReport turns the counters into a BeachDayReport with a
 * star rating, ApplyDayResultsToWallet deducts the accumulated penalties, and ResetDay zeroes
 * every counter. Both readers need to run before ResetDay, because ResetDay clears the state they
 * read. Without a bound config asset, fixed fallback amounts are used.
 */
using R3;
using UnityEngine;
using Zenject;
using BeachChaos.Gameplay.Inventory;

namespace BeachChaos.Gameplay.Audit
{
    public class BeachAuditService : IBeachAuditService, System.IDisposable
    {
        private readonly IWalletService _walletService;
        private readonly BeachAuditConfigSO _config;

        /// <summary>
        /// These reactive running totals can be observed during the day, while the int fields below
        /// hold the per-category breakdown for the report.
        /// </summary>
        private readonly ReactiveProperty<int> _todayRevenue = new ReactiveProperty<int>(0);
        private readonly ReactiveProperty<int> _todayPenalties = new ReactiveProperty<int>(0);

        public ReadOnlyReactiveProperty<int> TodayRevenue => _todayRevenue;
        public ReadOnlyReactiveProperty<int> TodayPenalties => _todayPenalties;

        private int _ticketsSold;
        private int _ticketRevenue;
        private int _finesCount;
        private int _finesRevenue;
        private int _lootSoldRevenue;
        private int _injuriesCount;
        private int _drowningsCount;
        private int _rageQuitsCount;

        [Inject]
        public BeachAuditService(
            IWalletService walletService,
            [InjectOptional] BeachAuditConfigSO config)
        {
            _walletService = walletService;
            // The config is injected optionally and may be null, so every lookup below checks it
            // and falls back to fixed numbers.
            _config = config;
        }

        public void RegisterTicketSale(int price)
        {
            _ticketsSold++;
            _ticketRevenue += price;
            _todayRevenue.Value += price;
            // The wallet is credited immediately, so ticket money can be spent mid-day; with no
            // wallet only the tallies change.
            _walletService?.AddCoins(price);
        }

        public void RegisterFine(int amount)
        {
            _finesCount++;
            _finesRevenue += amount;
            _todayRevenue.Value += amount;
            _walletService?.AddCoins(amount);
        }

        public void RegisterLootSold(int amount)
        {
            _lootSoldRevenue += amount;
            // Loot revenue counts toward TodayRevenue and the report but is not credited to the
            // wallet here.
            _todayRevenue.Value += amount;
        }

        public void RegisterInjury()
        {
            _injuriesCount++;
            int penalty = _config != null ? _config.InjuryPenalty : 150;
            // Penalties only accumulate here; no coins move until ApplyDayResultsToWallet.
            _todayPenalties.Value += penalty;
        }

        public void RegisterDrowning()
        {
            _drowningsCount++;
            int penalty = _config != null ? _config.DrowningPenalty : 500;
            _todayPenalties.Value += penalty;
        }

        public void RegisterRageQuit()
        {
            _rageQuitsCount++;
            int penalty = _config != null ? _config.RageQuitPenalty : 30;
            _todayPenalties.Value += penalty;
        }

        public BeachDayReport GenerateReport()
        {
            // Penalty totals are recomputed as count × the current per-event penalty; for example,
            // 2 injuries and 1 drowning with the fallbacks give 300 + 500 = 800, which rates 1
            // star.
            int injuryPen = _injuriesCount * (_config != null ? _config.InjuryPenalty : 150);
            int drownPen = _drowningsCount * (_config != null ? _config.DrowningPenalty : 500);
            int rageQuitPen = _rageQuitsCount * (_config != null ? _config.RageQuitPenalty : 30);

            int totalPen = injuryPen + drownPen + rageQuitPen;

            return new BeachDayReport
            {
                TicketsSold = _ticketsSold,
                TicketRevenue = _ticketRevenue,
                FinesCount = _finesCount,
                FinesRevenue = _finesRevenue,
                LootSoldRevenue = _lootSoldRevenue,
                InjuriesCount = _injuriesCount,
                InjuryPenaltyTotal = injuryPen,
                DrowningsCount = _drowningsCount,
                DrowningPenaltyTotal = drownPen,
                RageQuitsCount = _rageQuitsCount,
                RageQuitPenaltyTotal = rageQuitPen,
                StarRating = CalculateStarRating(totalPen)
            };
        }

        public void ApplyDayResultsToWallet()
        {
            // Deducts the whole day's penalty sum in one call, and does nothing when the sum is
            // zero.
            int penalties = _todayPenalties.Value;
            if (penalties > 0 && _walletService != null)
            {
                _walletService.DeductCoins(penalties);
            }
        }

        public void ResetDay()
        {
            _ticketsSold = 0;
            _ticketRevenue = 0;
            _finesCount = 0;
            _finesRevenue = 0;
            _lootSoldRevenue = 0;
            _injuriesCount = 0;
            _drowningsCount = 0;
            _rageQuitsCount = 0;

            _todayRevenue.Value = 0;
            _todayPenalties.Value = 0;
        }

        private float CalculateStarRating(int penaltiesTotal)
        {
            // Итоговая оценка основана на общей сумме занесенных штрафов
            int max5 = _config != null ? _config.MaxPenaltiesForFiveStars : 0;
            int max4 = _config != null ? _config.MaxPenaltiesForFourStars : 150;
            int max3 = _config != null ? _config.MaxPenaltiesForThreeStars : 300;
            int max2 = _config != null ? _config.MaxPenaltiesForTwoStars : 500;

            // Thresholds are inclusive and checked from best to worst: with the fallbacks, a total
            // of 150 gives 4 stars, 151 gives 3, and anything above 500 gives 1.
            if (penaltiesTotal <= max5) return 5.0f;
            if (penaltiesTotal <= max4) return 4.0f;
            if (penaltiesTotal <= max3) return 3.0f;
            if (penaltiesTotal <= max2) return 2.0f;
            return 1.0f;
        }

        public void Dispose()
        {
            _todayRevenue.Dispose();
            _todayPenalties.Dispose();
        }
    }
}
