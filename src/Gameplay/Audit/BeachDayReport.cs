/*
 * Serializable snapshot of one day's audit, filled by GenerateReport; income, penalties and net
 * profit are computed on read.
 */
using System;

namespace BeachChaos.Gameplay.Audit
{
    [Serializable]
    public class BeachDayReport
    {
        public int TicketsSold;
        public int TicketRevenue;

        public int FinesCount;
        public int FinesRevenue;

        public int LootSoldRevenue;

        public int InjuriesCount;
        public int InjuryPenaltyTotal;

        public int DrowningsCount;
        public int DrowningPenaltyTotal;

        public int RageQuitsCount;
        public int RageQuitPenaltyTotal;

        public float StarRating;

        public int TotalIncome => TicketRevenue + FinesRevenue + LootSoldRevenue;
        public int TotalPenalties => InjuryPenaltyTotal + DrowningPenaltyTotal + RageQuitPenaltyTotal;
        /// <summary>
        /// For example, 300 ticket revenue plus 150 in fines and no loot, against one 500 drowning,
        /// gives −50.
        /// </summary>
        public int NetProfit => TotalIncome - TotalPenalties;
    }
}
