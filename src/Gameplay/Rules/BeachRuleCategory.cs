/*
 * Rule kinds for which IBeachRegulationService keeps an active option.
 */
namespace BeachChaos.Gameplay.Rules
{
    public enum BeachRuleCategory
    {
        Swimming,
        Alcohol,
        Music,
        TicketPrice
    }
}
