/*
 * Editor asset describing one rule: its category, name, ordered options and default option index.
 * The rules database searches by category, and the regulation service clamps the default index
 * into the option range.
 */
using UnityEngine;

namespace BeachChaos.Gameplay.Rules
{
    [CreateAssetMenu(fileName = "Rule_", menuName = "BeachChaos/Rules/BeachRule")]
    public class BeachRuleSO : ScriptableObject
    {
        [SerializeField] private BeachRuleCategory _category;
        [SerializeField] private string _ruleName;
        [SerializeField] private BeachRuleOption[] _options;
        [SerializeField] private int _defaultOptionIndex;

        public BeachRuleCategory Category => _category;
        public string RuleName => _ruleName;
        public BeachRuleOption[] Options => _options;
        public int DefaultOptionIndex => _defaultOptionIndex;
    }
}
