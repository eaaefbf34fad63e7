/*
 * Holds a hand-placed list of slot anchor transforms meant for one inventory capacity and exposes
 * it read-only. An editor context-menu action can rebuild that list from the object's direct
 * children, chosen by name prefix.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeachChaos.Gameplay.UI.Inventory
{
    public class InventoryLayoutPreset : MonoBehaviour
    {
        [Tooltip("Вместимость инвентаря, для которой предназначен этот пресет (например: 12, 16, 20)")]
        [SerializeField] private int _targetCapacity = 12;

        [Tooltip("Точки привязки слотов, расставленные поверх арта")]
        [SerializeField] private List<Transform> _slotAnchors = new();

        public int TargetCapacity => _targetCapacity;
        public IReadOnlyList<Transform> SlotAnchors => _slotAnchors;

        [ContextMenu("Авто-сбор дочерних точек")]
        public void AutoCollectAnchors()
        {
            _slotAnchors.Clear();
            // Only direct children are visited, in sibling order, so anchor order follows the
            // hierarchy. The prefix test is case-sensitive, so a child named "slot_1" is skipped.
            foreach (Transform child in transform)
            {
                if (child.name.StartsWith("Slot") || child.name.StartsWith("Point") || child.name.StartsWith("Anchor"))
                {
                    _slotAnchors.Add(child);
                }
            }
        }
    }
}
