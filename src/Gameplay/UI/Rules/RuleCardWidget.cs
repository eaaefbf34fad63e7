/*
 * Shows one beach rule as a two-option card. Setup stores the rule and a selection callback, fills
 * the option titles, wires both buttons, then calls UpdateSelection to paint the current choice. A
 * click never changes the highlight by itself; it only reports the rule's category and the option
 * index through the callback. Within this code the colors and description change only when
 * UpdateSelection runs again, as the rules popup does when the regulation service reports a
 * change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using BeachChaos.Gameplay.Rules;

namespace BeachChaos.Gameplay.UI.Rules
{
    public class RuleCardWidget : MonoBehaviour
    {
        [Header("UI Elements")]
        [SerializeField] private TextMeshProUGUI _titleText;
        [SerializeField] private TextMeshProUGUI _descriptionText;
        [SerializeField] private Button _option0Button;
        [SerializeField] private TextMeshProUGUI _option0Text;
        [SerializeField] private Image _option0Bg;
        [SerializeField] private Button _option1Button;
        [SerializeField] private TextMeshProUGUI _option1Text;
        [SerializeField] private Image _option1Bg;

        [Header("Colors")]
        [SerializeField] private Color _activeColor = new(0.2f, 0.7f, 0.3f, 1f);
        [SerializeField] private Color _inactiveColor = new(0.2f, 0.2f, 0.25f, 0.8f);

        private BeachRuleSO _rule;
        private Action<BeachRuleCategory, int> _onSelectedCallback;

        public void Setup(BeachRuleSO rule, int currentOptionIndex, Action<BeachRuleCategory, int> onSelected)
        {
            _rule = rule;
            _onSelectedCallback = onSelected;

            // The rule and callback are stored before this check, so a null rule leaves old texts
            // visible while later clicks and UpdateSelection do nothing.
            if (_rule == null) return;

            if (_titleText != null)
            {
                _titleText.text = _rule.RuleName;
            }

            // Only the first two options are shown; a third option can never be picked from this
            // card. With fewer than two options, titles and button listeners from an earlier Setup
            // stay as they were.
            if (_rule.Options != null && _rule.Options.Length >= 2)
            {
                if (_option0Text != null)
                {
                    _option0Text.text = _rule.Options[0].Title;
                }
                if (_option1Text != null)
                {
                    _option1Text.text = _rule.Options[1].Title;
                }

                if (_option0Button != null)
                {
                    // Setup runs on every popup show, so removing old listeners keeps one click
                    // from firing the callback several times.
                    _option0Button.onClick.RemoveAllListeners();
                    _option0Button.onClick.AddListener(() => OnButtonClicked(0));
                }
                if (_option1Button != null)
                {
                    _option1Button.onClick.RemoveAllListeners();
                    _option1Button.onClick.AddListener(() => OnButtonClicked(1));
                }
            }

            UpdateSelection(currentOptionIndex);
        }

        public void UpdateSelection(int activeIndex)
        {
            if (_rule == null || _rule.Options == null) return;

            // An out-of-range index such as -1 keeps the previous description text, but both
            // backgrounds below still turn inactive.
            if (activeIndex >= 0 && activeIndex < _rule.Options.Length)
            {
                if (_descriptionText != null)
                {
                    _descriptionText.text = _rule.Options[activeIndex].Description;
                }
            }

            if (_option0Bg != null)
            {
                _option0Bg.color = (activeIndex == 0) ? _activeColor : _inactiveColor;
            }
            if (_option1Bg != null)
            {
                _option1Bg.color = (activeIndex == 1) ? _activeColor : _inactiveColor;
            }
        }

        private void OnButtonClicked(int optionIndex)
        {
            if (_rule != null)
            {
                // The category is taken from the rule asset, not from which card field holds this
                // widget.
                _onSelectedCallback?.Invoke(_rule.Category, optionIndex);
            }
        }
    }
}
