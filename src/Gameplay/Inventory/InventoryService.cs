/*
 * Keeps the player's inventory as a growing list of InventorySlot objects, each with reactive Item
 * and Count properties. The service subscribes to every slot so that any change recomputes
 * OccupiedSlotsCount and IsFull. Raising MaxSlots appends slots and subscribes to them. Adding an
 * item first tries to stack onto a matching slot and then falls back to the first empty one,
 * always putting the whole amount into a single slot.
 */
using System;
using System.Collections.Generic;
using R3;
using BeachChaos.Gameplay.Loot;

namespace BeachChaos.Gameplay.Inventory
{
    /// <summary>
    /// Player inventory service managing a reactive slots collection.
    /// Supports expanding capacity and automatic reactive UI updates.
    /// </summary>
    public class InventoryService : IInventoryService, IDisposable
    {
        /// <summary>
        /// Starts at six slots; it can only be raised, through UpgradeCapacity.
        /// </summary>
        private readonly ReactiveProperty<int> _maxSlots = new(6);
        private readonly ReactiveProperty<int> _occupiedSlotsCount = new(0);
        private readonly ReactiveProperty<bool> _isFull = new(false);
        private readonly List<InventorySlot> _slots = new();
        private readonly CompositeDisposable _disposables = new();

        public ReadOnlyReactiveProperty<int> MaxSlots => _maxSlots;
        public ReadOnlyReactiveProperty<int> OccupiedSlotsCount => _occupiedSlotsCount;
        public ReadOnlyReactiveProperty<bool> IsFull => _isFull;
        public IReadOnlyList<InventorySlot> Slots => _slots;

        public InventoryService()
        {
            RebuildSlots(_maxSlots.Value);
            UpdateCounts();

            // R3 emits the current value on subscribe, so this runs once immediately. It adds
            // nothing then, because six slots already exist.
            _maxSlots.Subscribe(newMax =>
            {
                RebuildSlots(newMax);
                UpdateCounts();
            }).AddTo(_disposables);
        }

        /// <summary>
        /// Only appends slots and never removes them. Subscriptions are added only from oldCount
        /// onward, so slots built earlier are not subscribed twice. Skip(1) ignores the value
        /// emitted at subscribe time.
        /// </summary>
        private void RebuildSlots(int totalSlots)
        {
            int oldCount = _slots.Count;
            while (_slots.Count < totalSlots)
            {
                _slots.Add(new InventorySlot(_slots.Count));
            }

            for (int i = oldCount; i < _slots.Count; i++)
            {
                var slot = _slots[i];
                slot.Item.Skip(1).Subscribe(_ => UpdateCounts()).AddTo(_disposables);
                slot.Count.Skip(1).Subscribe(_ => UpdateCounts()).AddTo(_disposables);
            }
        }

        private void UpdateCounts()
        {
            int occupied = 0;
            int limit = Math.Min(_slots.Count, _maxSlots.Value);
            for (int i = 0; i < limit; i++)
            {
                if (!_slots[i].IsEmpty)
                    occupied++;
            }

            _occupiedSlotsCount.Value = occupied;
            // Counts occupied slots, not free stack room. With six slots all holding something,
            // IsFull is true even if a stack could still grow.
            _isFull.Value = occupied >= _maxSlots.Value;
        }

        /// <summary>
        /// Same order as TryAddItem. Any empty slot inside the limit makes this return true.
        /// </summary>
        public bool CanAddItem(LootItemData item, int amount = 1)
        {
            if (item == null) return false;

            int limit = Math.Min(_slots.Count, _maxSlots.Value);

            // 1. Stackable logic check
            for (int i = 0; i < limit; i++)
            {
                if (!_slots[i].IsEmpty && _slots[i].CanAdd(item, amount))
                    return true;
            }

            // 2. Empty slot check
            for (int i = 0; i < limit; i++)
            {
                if (_slots[i].IsEmpty)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The amount is never split across slots. Adding 5 to a stack of 8 with a MaxStack of 10
        /// skips that stack and uses an empty slot instead.
        /// </summary>
        public bool TryAddItem(LootItemData item, int amount = 1)
        {
            if (!CanAddItem(item, amount))
                return false;

            int limit = Math.Min(_slots.Count, _maxSlots.Value);

            // 1. Try to stack into existing matching slots first
            for (int i = 0; i < limit; i++)
            {
                if (!_slots[i].IsEmpty && _slots[i].TryAdd(item, amount))
                    return true;
            }

            // 2. Place in first completely empty slot
            for (int i = 0; i < limit; i++)
            {
                if (_slots[i].IsEmpty && _slots[i].TryAdd(item, amount))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Values at or below the current size are ignored. A larger value triggers the
        /// subscription that adds slots and recounts.
        /// </summary>
        public void UpgradeCapacity(int newMaxSlots)
        {
            if (newMaxSlots > _maxSlots.Value)
            {
                _maxSlots.Value = newMaxSlots;
            }
        }

        /// <summary>
        /// Returns pairs in slot order. Each Clear fires that slot's subscriptions, so the counts
        /// fall as the slots are emptied.
        /// </summary>
        public List<(LootItemData, int)> ClearAndGetAll()
        {
            var results = new List<(LootItemData, int)>();
            int limit = Math.Min(_slots.Count, _maxSlots.Value);
            for (int i = 0; i < limit; i++)
            {
                if (!_slots[i].IsEmpty)
                {
                    results.Add((_slots[i].Item.Value, _slots[i].Count.Value));
                    _slots[i].Clear();
                }
            }
            return results;
        }

        public void Dispose()
        {
            // Subscriptions are disposed before the slots and properties they observe.
            _disposables.Dispose();
            foreach (var s in _slots) s.Dispose();
            _maxSlots.Dispose();
            _occupiedSlotsCount.Dispose();
            _isFull.Dispose();
        }
    }

    public class InventorySlot : IDisposable
    {
        /// <summary>
        /// Fixed position in the list, equal to the index at creation.
        /// </summary>
        public readonly int SlotIndex;
        public readonly ReactiveProperty<LootItemData> Item = new(null);
        public readonly ReactiveProperty<int> Count = new(0);

        public InventorySlot(int slotIndex)
        {
            SlotIndex = slotIndex;
        }

        /// <summary>
        /// A slot counts as empty if it has no item or its count is zero or less.
        /// </summary>
        public bool IsEmpty => Item.Value == null || Count.Value <= 0;

        public bool CanAdd(LootItemData item, int amount = 1)
        {
            if (IsEmpty)
                return true;

            // Stacks only onto the same item instance, and only while the total stays within
            // MaxStack.
            return Item.Value == item && Count.Value + amount <= item.MaxStack;
        }

        public bool TryAdd(LootItemData item, int amount = 1)
        {
            if (IsEmpty)
            {
                Item.Value = item;
                Count.Value = amount;
                return true;
            }

            if (Item.Value == item && Count.Value + amount <= item.MaxStack)
            {
                Count.Value += amount;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fails without change if there are fewer than the requested amount. Reaching zero clears
        /// the item as well.
        /// </summary>
        public bool TryRemove(int amount = 1)
        {
            if (IsEmpty || Count.Value < amount)
                return false;

            Count.Value -= amount;
            if (Count.Value <= 0)
            {
                Clear();
            }

            return true;
        }

        public void Clear()
        {
            Item.Value = null;
            Count.Value = 0;
        }

        public void Dispose()
        {
            Item.Dispose();
            Count.Dispose();
        }
    }
}
