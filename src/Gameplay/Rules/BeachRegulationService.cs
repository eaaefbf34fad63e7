/*
 * Keeps the chosen option index for each beach rule category and answers rule questions from it.
 * At construction it seeds every category with its rule's default index, clamped into range.
 * SetRuleOption overwrites an index and announces the category through OnRuleChanged. Lookups
 * resolve the rule from the database and clamp the stored index again, so an out-of-range value
 * still picks an existing option. Without a database, rule or option, permission checks answer
 * allowed and the ticket price falls back to 2.
 */
using System;
using System.Collections.Generic;
using R3;
using UnityEngine;
using Zenject;

namespace BeachChaos.Gameplay.Rules
{
    public class BeachRegulationService : IBeachRegulationService, IDisposable
    {
        private readonly BeachRulesDatabaseSO _database;
        /// <summary>
        /// Maps each category to its option index; a category with no entry reads as 0.
        /// </summary>
        private readonly Dictionary<BeachRuleCategory, int> _activeOptions = new Dictionary<BeachRuleCategory, int>();
        
        private readonly Subject<BeachRuleCategory> _ruleChangedSubject = new Subject<BeachRuleCategory>();
        public Observable<BeachRuleCategory> OnRuleChanged => _ruleChangedSubject;

        [Inject]
        public BeachRegulationService([InjectOptional] BeachRulesDatabaseSO database)
        {
            _database = database;
            InitializeDefaults();
        }

        private void InitializeDefaults()
        {
            if (_database == null || _database.Rules == null) return;
            foreach (var rule in _database.Rules)
            {
                if (rule != null)
                {
                    // Null or empty options give a maximum of 0. With three options and a default
                    // of 5, the stored index becomes 2.
                    int maxOption = rule.Options != null ? Mathf.Max(0, rule.Options.Length - 1) : 0;
                    _activeOptions[rule.Category] = Mathf.Clamp(rule.DefaultOptionIndex, 0, maxOption);
                }
            }
        }

        public int GetActiveOptionIndex(BeachRuleCategory category)
        {
            return _activeOptions.TryGetValue(category, out int index) ? index : 0;
        }

        public BeachRuleOption GetActiveOption(BeachRuleCategory category)
        {
            if (_database == null) return null;

            BeachRuleSO rule = _database.GetRule(category);
            if (rule == null || rule.Options == null || rule.Options.Length == 0) return null;

            int index = GetActiveOptionIndex(category);
            // A stored 7 with three options resolves to option 2, and a stored -1 resolves to
            // option 0.
            index = Mathf.Clamp(index, 0, rule.Options.Length - 1);
            return rule.Options[index];
        }

        public void SetRuleOption(BeachRuleCategory category, int optionIndex)
        {
            // Stored without range checks, because reads clamp it.
            _activeOptions[category] = optionIndex;
            // Notifies even when the index did not change.
            _ruleChangedSubject.OnNext(category);
        }

        public bool IsSwimmingAllowed()
        {
            var option = GetActiveOption(BeachRuleCategory.Swimming);
            // Allowed unless an option exists and marks the behaviour forbidden; the other
            // permission checks follow the same rule.
            return option == null || !option.IsForbiddenBehavior;
        }

        public bool IsAlcoholAllowed()
        {
            var option = GetActiveOption(BeachRuleCategory.Alcohol);
            return option == null || !option.IsForbiddenBehavior;
        }

        public bool IsLoudMusicAllowed()
        {
            var option = GetActiveOption(BeachRuleCategory.Music);
            return option == null || !option.IsForbiddenBehavior;
        }

        public int GetBaseTicketPrice()
        {
            var option = GetActiveOption(BeachRuleCategory.TicketPrice);
            // The option's TicketPriceModifier is returned as the price itself.
            return option != null ? option.TicketPriceModifier : 2;
        }

        public void Dispose()
        {
            _ruleChangedSubject.Dispose();
        }
    }
}
