using System;
using R3;
using UnityEngine;
using Zenject;
using BeachChaos.Services.Input;
using BeachChaos.Gameplay.Interaction;

namespace BeachChaos.Gameplay.Player.Controllers
{
    /// <summary>
    /// Расширенная и точная система фокуса и взаимодействия на базе SphereCast и R3.
    /// Умеет работать даже с очень маленькими колайдерами (цены на ценниках).
    /// </summary>
    public class PlayerInteractionController : ITickable, IDisposable
    {
        private readonly PlayerView _view;
        private readonly PlayerConfigSO _config;
        private readonly IInputService _inputService;
        
        private readonly ReactiveProperty<IInteractable> _currentTarget = new ReactiveProperty<IInteractable>(null);
        public ReadOnlyReactiveProperty<IInteractable> CurrentTarget => _currentTarget;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// A fixed buffer of 10 avoids allocation each frame. Hits beyond 10 are dropped.
        /// </summary>
        private readonly RaycastHit[] _hitBuffer = new RaycastHit[10];

        public PlayerInteractionController(PlayerView view, PlayerConfigSO config, IInputService inputService)
        {
            _view = view;
            _config = config;
            _inputService = inputService;

            // Interact acts on whatever the last Tick targeted. With no target it does nothing.
            _inputService.OnInteract.Subscribe(_ => 
            {
                _currentTarget.Value?.Interact();
            }).AddTo(_disposables);
        }

        public void Tick()
        {
            var cameraTransform = _view.CameraRoot;
            if (cameraTransform == null) return;

            // The cast starts from the camera root, so targeting follows pitch as well as yaw.
            var ray = new Ray(cameraTransform.position, cameraTransform.forward);

            // Используем SphereCast вместо точного Raycast для захвата тонких колайдеров (цен на ценниках)
            int hitCount = Physics.SphereCastNonAlloc(
                ray, 
                _config.InteractionSphereRadius, 
                _hitBuffer, 
                _config.MaxInteractionDistance, 
                _config.InteractableLayers
            );

            // The winner is the hit whose point lies at the smallest angle from the view centre,
            // not the nearest hit.
            IInteractable closestTarget = null;
            float closestAngle = float.MaxValue;

            // Ищем лучший интерактивный объект (тот, что ближе всего к центру камеры)
            for (int i = 0; i < hitCount; i++)
            {
                var hit = _hitBuffer[i];
                if (hit.collider != null)
                {
                    // Пробуем получить IInteractable как с самого колайдера, так и с его родителя
                    if (!hit.collider.TryGetComponent(out IInteractable interactable))
                    {
                        // The parent lookup lets a small child collider stand in for the
                        // interactable on its parent.
                        interactable = hit.collider.GetComponentInParent<IInteractable>();
                    }

                    if (interactable != null)
                    {
                        // Вычисляем угол между лучом камеры и точкой попадания на объекте
                        // A collider the sphere overlaps at the start reports distance 0 and a zero
                        // point, so its position stands in for the point.
                        var hitPoint = hit.distance > 0f ? hit.point : hit.collider.transform.position;
                        var directionToHit = (hitPoint - ray.origin).normalized;
                        float angle = Vector3.Angle(ray.direction, directionToHit);

                        if (angle < closestAngle)
                        {
                            closestAngle = angle;
                            closestTarget = interactable;
                        }
                    }
                }
            }

            // Written every frame, and null when nothing qualifies.
            _currentTarget.Value = closestTarget;
        }

        public void Dispose()
        {
            _disposables.Dispose();
            _currentTarget.Dispose();
        }
    }
}
