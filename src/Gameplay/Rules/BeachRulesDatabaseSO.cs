/*
 * Editor asset listing rule assets. GetRule scans the list in order and returns the first non-null
 * rule with the given category, so any later rule with the same category is never returned. It
 * returns null when nothing matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeachChaos.Gameplay.Rules
{
    [CreateAssetMenu(fileName = "BeachRulesDatabase", menuName = "BeachChaos/Rules/BeachRulesDatabase")]
    public class BeachRulesDatabaseSO : ScriptableObject
    {
        [SerializeField] private List<BeachRuleSO> _rules = new List<BeachRuleSO>();

        public IReadOnlyList<BeachRuleSO> Rules => _rules;

        public BeachRuleSO GetRule(BeachRuleCategory category)
        {
            for (int i = 0; i < _rules.Count; i++)
            {
                if (_rules[i] != null && _rules[i].Category == category)
                {
                    return _rules[i];
                }
            }
            return null;
        }
    }
}
