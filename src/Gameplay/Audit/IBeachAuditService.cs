/*
 * Contract for the daily audit: reactive revenue and penalty totals, one register call per income
 * or incident kind, then the end-of-day report, wallet settlement and reset.
 */
using R3;

namespace BeachChaos.Gameplay.Audit
{
    public interface IBeachAuditService
    {
        ReadOnlyReactiveProperty<int> TodayRevenue { get; }
        ReadOnlyReactiveProperty<int> TodayPenalties { get; }

        void RegisterTicketSale(int price);
        void RegisterFine(int amount);
        void RegisterLootSold(int amount);
        void RegisterInjury();
        void RegisterDrowning();
        void RegisterRageQuit();

        BeachDayReport GenerateReport();

        void ApplyDayResultsToWallet();

        // Вызов в конце дня для сброса показателей
        void ResetDay();
    }
}
