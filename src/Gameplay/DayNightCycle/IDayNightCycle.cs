/*
 * Contract for the day/night loop: observable phase and countdown, phase-start events, and calls
 * to switch phases or end the current one.
 */
using R3;

namespace BeachChaos.Gameplay.DayNightCycle
{
    public interface IDayNightCycle
    {
        ReadOnlyReactiveProperty<DayPhase> CurrentPhase { get; }
        ReadOnlyReactiveProperty<float> TimeRemaining { get; }
        Observable<Unit> OnDayStarted { get; }
        Observable<Unit> OnNightStarted { get; }

        void StartDay();
        void StartNight();
        void ForceEndPhase();
    }
}
