/*
 * Interactable that ends the current phase early. Its prompt offers closing the beach during Day
 * and opening it otherwise, and Interact calls ForceEndPhase.
 */
using BeachChaos.Gameplay.Interaction;
using UnityEngine;
using Zenject;

namespace BeachChaos.Gameplay.DayNightCycle
{
    public class SleepInteractable : MonoBehaviour, IInteractable
    {
        private IDayNightCycle _dayNightCycle;

        public string PromptText
        {
            get
            {
                if (_dayNightCycle == null) return "";
                // CurrentPhase still reads Day while a fade to Night runs, so the prompt changes
                // only once that transition finishes.
                return _dayNightCycle.CurrentPhase.CurrentValue == DayPhase.Day
                    ? "[E] Закрыть пляж"
                    : "[E] Открыть пляж";
            }
        }

        public bool IsPromptAvailable => _dayNightCycle != null;

        [Inject]
        public void Construct(IDayNightCycle dayNightCycle)
        {
            _dayNightCycle = dayNightCycle;
        }

        public void Interact()
        {
            if (_dayNightCycle == null) return;
            _dayNightCycle.ForceEndPhase();
        }
    }
}
