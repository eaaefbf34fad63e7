/*
 * Serializable per-tier price and description, edited in the Unity inspector.
 */
using System;
using UnityEngine;

namespace BeachChaos.Gameplay.Shop
{
    [Serializable]
    public class ToolTierInfo
    {
        public int Price;
        [TextArea(2, 4)]
        public string Description;
    }
}
