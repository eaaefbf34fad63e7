/*
 * Contract for rule options chosen by index per category, an event carrying the changed category,
 * and checks derived from the active rules.
 */
using R3;

namespace BeachChaos.Gameplay.Rules
{
    public interface IBeachRegulationService
    {
        Observable<BeachRuleCategory> OnRuleChanged { get; }

        int GetActiveOptionIndex(BeachRuleCategory category);
        BeachRuleOption GetActiveOption(BeachRuleCategory category);
        void SetRuleOption(BeachRuleCategory category, int optionIndex);

        // Проверки на основе выбранных правил
        bool IsSwimmingAllowed();
        bool IsAlcoholAllowed();
        bool IsLoudMusicAllowed();
        int GetBaseTicketPrice();
    }
}
