/*
 * One selectable choice for a rule: display text and icon, the ticket price it sets, and whether
 * it forbids its category's behaviour.
 */
using System;
using UnityEngine;

namespace BeachChaos.Gameplay.Rules
{
    [Serializable]
    public class BeachRuleOption
    {
        public string Title;
        [TextArea(2, 3)] public string Description;
        public Sprite Icon;
        public int TicketPriceModifier;
        public bool IsForbiddenBehavior;
    }
}
