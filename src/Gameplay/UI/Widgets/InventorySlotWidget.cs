/*
 * Renders one inventory slot as an icon, a stack count and an optional sell total, or as an
 * empty-state object when the slot is null or empty. Every UI reference is optional and skipped
 * when unassigned.
 */
using BeachChaos.Gameplay.Inventory;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace BeachChaos.Gameplay.UI.Widgets
{
    public class InventorySlotWidget : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private TextMeshProUGUI _countText;
        [SerializeField] private TextMeshProUGUI _priceText;
        [SerializeField] private GameObject _emptyState;

        public void SetData(InventorySlot slot, bool showPrice = false)
        {
            // Null and empty slots share one path that hides every content element, so a reused
            // widget shows no item left over from before.
            if (slot == null || slot.IsEmpty)
            {
                if (_icon != null) _icon.gameObject.SetActive(false);
                if (_countText != null) _countText.gameObject.SetActive(false);
                if (_priceText != null) _priceText.gameObject.SetActive(false);
                if (_emptyState != null) _emptyState.SetActive(true);
                return;
            }

            if (_emptyState != null) _emptyState.SetActive(false);

            var item = slot.Item.Value;
            int count = slot.Count.Value;

            if (_icon != null)
            {
                _icon.gameObject.SetActive(true);
                _icon.sprite = item.Icon;
            }

            if (_countText != null)
            {
                // The count is shown only for stacks above one, but the text is still written
                // either way.
                _countText.gameObject.SetActive(count > 1);
                _countText.text = $"x{count}";
            }

            if (_priceText != null)
            {
                _priceText.gameObject.SetActive(showPrice);
                if (showPrice)
                {
                    // Total sell value of the whole stack; for example, a SellPrice of 5 with a
                    // count of 3 shows "+15".
                    _priceText.text = $"+{item.SellPrice * count}";
                }
            }
        }
    }
}
