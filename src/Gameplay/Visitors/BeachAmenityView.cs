/*
 * Once injected, subscribes to the amenity service's level and switches every serialized amenity
 * object on while the level is above zero and off at zero; the subscription is kept until this
 * object is destroyed.
 */
using R3;
using UnityEngine;
using Zenject;

namespace BeachChaos.Gameplay.Visitors
{
    /// <summary>
    /// Shows the amenity objects on the beach once the amenities have been bought.
    /// </summary>
    public class BeachAmenityView : MonoBehaviour
    {
        [SerializeField] private GameObject[] _amenityObjects;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        [Inject]
        public void Construct(IBeachAmenityService amenityService)
        {
            amenityService.Level
                .Subscribe(level => SetVisible(level > 0))
                .AddTo(_disposables);
        }

        private void SetVisible(bool isVisible)
        {
            // An unassigned array or empty slots are skipped, so a scene without amenity objects
            // still works.
            if (_amenityObjects == null) return;

            foreach (var amenity in _amenityObjects)
            {
                if (amenity != null)
                    amenity.SetActive(isVisible);
            }
        }

        private void OnDestroy()
        {
            _disposables.Dispose();
        }
    }
}
