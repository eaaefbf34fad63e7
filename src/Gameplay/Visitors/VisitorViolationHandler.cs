/*
 * Holds a visitor's three rule-related behaviours (drinking, loud music and swimming) as flags and
 * matches them against the beach regulation service. TickBehaviors starts at most one new
 * behaviour per call and picks a line depending on whether the rule currently forbids it.
 * IsViolatingRule compares the flags with the rules at the moment of the call. ReactToWhistle,
 * when something is active, and ClearViolations reset every flag.
 */
using UnityEngine;
using BeachChaos.Gameplay.Rules;

namespace BeachChaos.Gameplay.Visitors
{
    public class VisitorViolationHandler
    {
        private readonly IBeachRegulationService _regulationService;

        private bool _isDrinkingBeer;
        private bool _isPlayingMusic;
        private bool _isSwimming;

        public bool IsDrinkingBeer => _isDrinkingBeer;
        public bool IsPlayingMusic => _isPlayingMusic;
        /// <summary>
        /// Unlike the other two flags, this one is writable from outside, so callers can set or end
        /// swimming directly.
        /// </summary>
        public bool IsSwimming
        {
            get => _isSwimming;
            set => _isSwimming = value;
        }

        public VisitorViolationHandler(IBeachRegulationService regulationService)
        {
            _regulationService = regulationService;
        }

        /// <summary>
        /// Checks swimming, then alcohol, then music, each with its own chance, and returns after
        /// the first one that starts; only starting to swim returns true. On a call with all three
        /// enabled and no flags set, swimming starts 35% of the time, alcohol 0.65 × 0.5 = 32.5%
        /// and music 0.65 × 0.5 × 0.5 ≈ 16%.
        /// </summary>
        public bool TickBehaviors(VisitorConfigSO config, VisitorDialoguesSO dialogues, UI.VisitorBubbleWidget bubble)
        {
            if (config == null) return false;

            // Swimming Behavior
            if (config.CanGoSwimming && !_isSwimming && Random.value < 0.35f)
            {
                _isSwimming = true;
                // Without a regulation service, the behaviour counts as allowed and the ordinary
                // line is chosen.
                bool isForbidden = _regulationService != null && !_regulationService.IsSwimmingAllowed();
                if (dialogues != null)
                {
                    string line = isForbidden ? dialogues.GetRandom(dialogues.SwimmingForbiddenLines) : dialogues.GetRandom(dialogues.SwimmingLines);
                    bubble?.ShowReaction(null, line, 2.5f);
                }
                return true;
            }

            // Alcohol Violation
            if (config.ViolatesAlcohol && !_isDrinkingBeer && Random.value < 0.5f)
            {
                _isDrinkingBeer = true;
                bool isForbidden = _regulationService != null && !_regulationService.IsAlcoholAllowed();
                if (dialogues != null)
                {
                    // When the rule allows it, a fixed built-in line is shown instead of one from
                    // the dialogue asset.
                    string line = isForbidden ? dialogues.GetRandom(dialogues.DrinkingBeerLines) : "🍺 Пью холодненькое пиво!";
                    bubble?.ShowReaction(null, line, 2.5f);
                }
                return false;
            }

            // Music Violation
            if (config.ViolatesMusic && !_isPlayingMusic && Random.value < 0.5f)
            {
                _isPlayingMusic = true;
                bool isForbidden = _regulationService != null && !_regulationService.IsLoudMusicAllowed();
                if (dialogues != null)
                {
                    string line = isForbidden ? dialogues.GetRandom(dialogues.PlayingMusicLines) : "♫ Отличный трек! Басы качают! ♫";
                    bubble?.ShowReaction(null, line, 2.5f);
                }
                return false;
            }

            return false;
        }

        /// <summary>
        /// Reports only the first broken rule, in the order alcohol, music, swimming. ruleName
        /// stays empty when nothing is broken or no service exists. Rules are read live, so a flag
        /// set while the behaviour was allowed becomes a violation if the rule later changes.
        /// </summary>
        public bool IsViolatingRule(out string ruleName)
        {
            ruleName = string.Empty;
            if (_regulationService == null) return false;

            if (_isDrinkingBeer && !_regulationService.IsAlcoholAllowed())
            {
                ruleName = "Алкоголь";
                return true;
            }

            if (_isPlayingMusic && !_regulationService.IsLoudMusicAllowed())
            {
                ruleName = "Музыку";
                return true;
            }

            if (_isSwimming && !_regulationService.IsSwimmingAllowed())
            {
                ruleName = "Купание";
                return true;
            }

            return false;
        }

        public void ReactToWhistle(VisitorState currentState, VisitorDialoguesSO dialogues, UI.VisitorBubbleWidget bubble)
        {
            // Active behaviour is stopped as a whole: all three flags clear together even if only
            // one was set, and even when there are no dialogues to show.
            if (_isDrinkingBeer || _isPlayingMusic || _isSwimming)
            {
                if (dialogues != null)
                {
                    string line = dialogues.GetRandom(dialogues.StoppedViolationLines);
                    bubble?.ShowReaction(null, line, 2.0f);
                }

                _isDrinkingBeer = false;
                _isPlayingMusic = false;
                _isSwimming = false;
            }
            else if (currentState == VisitorState.Relaxing)
            {
                // With no active behaviour, the visitor only complains, and only while Relaxing;
                // in any other state the whistle has no visible effect.
                if (dialogues != null)
                {
                    string line = dialogues.GetRandom(dialogues.AnnoyedByWhistleLines);
                    bubble?.ShowReaction(null, line, 1.8f);
                }
            }
        }

        public void ClearViolations()
        {
            _isDrinkingBeer = false;
            _isPlayingMusic = false;
            _isSwimming = false;
        }
    }
}
