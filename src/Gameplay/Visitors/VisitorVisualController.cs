/*
 * Chooses and shows one visual model per visitor and drives its Animator through two parameters.
 * InitializeVisual hides every assigned model, picks the one for the archetype with fallbacks,
 * caches its Animator and resets both parameters. SetWalking and SetActionState then write to that
 * cached Animator while its object is active in the hierarchy.
 */
using UnityEngine;

namespace BeachChaos.Gameplay.Visitors
{
    public class VisitorVisualController : MonoBehaviour
    {
        [Header("Models")]
        [SerializeField] private GameObject _standardModel;
        [SerializeField] private GameObject _partyAnimalModel;
        [SerializeField] private GameObject _slobModel;
        [SerializeField] private GameObject _vipModel;
        [SerializeField] private GameObject[] _alternativeModels; // For default variation models

        private Animator _activeAnimator;
        /// <summary>
        /// The parameter ids are hashed once; the controller is expected to define a bool named
        /// IsWalking and an int named ActionState.
        /// </summary>
        private static readonly int IsWalkingHash = Animator.StringToHash("IsWalking");
        private static readonly int ActionStateHash = Animator.StringToHash("ActionState");

        public Animator ActiveAnimator => _activeAnimator;

        public void InitializeVisual(VisitorArchetype archetype)
        {
            // Hiding everything first means a repeated call leaves only the newly chosen model
            // visible.
            if (_standardModel != null) _standardModel.SetActive(false);
            if (_partyAnimalModel != null) _partyAnimalModel.SetActive(false);
            if (_slobModel != null) _slobModel.SetActive(false);
            if (_vipModel != null) _vipModel.SetActive(false);
            if (_alternativeModels != null)
            {
                foreach (var alt in _alternativeModels)
                {
                    if (alt != null) alt.SetActive(false);
                }
            }

            GameObject targetModel = null;
            switch (archetype)
            {
                case VisitorArchetype.Standard: 
                    targetModel = _standardModel; 
                    break;
                case VisitorArchetype.PartyAnimal: 
                    targetModel = _partyAnimalModel; 
                    break;
                case VisitorArchetype.Slob: 
                    targetModel = _slobModel; 
                    break;
                case VisitorArchetype.VIP: 
                    targetModel = _vipModel; 
                    break;
            }

            // An archetype with no model assigned takes an alternative chosen by its enum value
            // modulo the array length; for example, value 5 with 3 alternatives picks index 2. The
            // chosen alternative may itself be null, which falls through to the next step.
            if (targetModel == null && _alternativeModels != null && _alternativeModels.Length > 0)
            {
                int index = (int)archetype % _alternativeModels.Length;
                targetModel = _alternativeModels[index];
            }

            if (targetModel == null)
            {
                // Unity objects override equality but not ??, so each model is compared with null
                // to skip a destroyed one.
                targetModel = _standardModel != null ? _standardModel
                    : _partyAnimalModel != null ? _partyAnimalModel
                    : _slobModel != null ? _slobModel
                    : _vipModel;
            }

            if (targetModel != null)
            {
                targetModel.SetActive(true);
                // The Animator is looked up on the model root first, then among its children. If
                // neither has one, the field is null and both Set methods do nothing.
                _activeAnimator = targetModel.GetComponent<Animator>();
                if (_activeAnimator == null)
                {
                    _activeAnimator = targetModel.GetComponentInChildren<Animator>();
                }
            }

            // Resetting here makes the newly shown model start out not walking and in the Idle
            // action.
            SetWalking(false);
            SetActionState(VisitorActionAnim.Idle);
        }

        public void SetWalking(bool isWalking)
        {
            if (_activeAnimator != null && _activeAnimator.gameObject.activeInHierarchy)
            {
                _activeAnimator.SetBool(IsWalkingHash, isWalking);
            }
        }

        public void SetActionState(VisitorActionAnim actionAnim)
        {
            if (_activeAnimator != null && _activeAnimator.gameObject.activeInHierarchy)
            {
                // The controller sees the enum's integer value, so reordering VisitorActionAnim
                // changes which action a given value plays.
                _activeAnimator.SetInteger(ActionStateHash, (int)actionAnim);
            }
        }
    }
}
