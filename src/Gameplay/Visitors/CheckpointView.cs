/*
 * Scene component for the beach checkpoint: it exposes the visitor waypoints, builds the
 * interaction prompt and routes player input to the CheckpointController. Construct runs through
 * Zenject injection, registers this view with the controller, and listens for the secondary
 * action. A waiting visitor takes priority: E admits them and the secondary action rejects them.
 * Otherwise, the level-phase prompt and the phase-advance action are only used when no day/night
 * cycle is injected. Destroying the object disposes the input subscription.
 */
using BeachChaos.Gameplay.DayNightCycle;
using BeachChaos.Gameplay.Interaction;
using BeachChaos.Gameplay.Player;
using BeachChaos.Gameplay.Player.Controllers;
using BeachChaos.Services.Input;
using BeachChaos.Services.LevelState;
using R3;
using UnityEngine;
using Zenject;

namespace BeachChaos.Gameplay.Visitors
{
    /// <summary>
    /// Главный вход на пляж. Принимает и отсеивает посетителей.
    /// </summary>
    public class CheckpointView : MonoBehaviour, IInteractable, System.IDisposable
    {
        /// <summary>
        /// Unassigned single waypoints fall back to this object's transform through the properties
        /// below. The two arrays have no fallback and may be null.
        /// </summary>
        [Header("Waypoints")]
        [SerializeField] private Transform _spawnPoint;
        [SerializeField] private Transform _waitingPoint;
        [SerializeField] private Transform _beachEntrancePoint;
        [SerializeField] private Transform _rejectExitPoint;
        [SerializeField] private Transform _waterPoint;
        [SerializeField] private Transform[] _waterPoints;
        [SerializeField] private Transform[] _beachRelaxSpots;

        private IInputService _inputService;
        private IPlayerRegistry _playerRegistry;
        private CheckpointController _controller;
        private ILevelStateMachine _levelStateMachine;
        private IDayNightCycle _dayNightCycle;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// Falling back to this object's own transform means callers always receive a usable
        /// Transform, even when a waypoint is left unassigned in the Inspector.
        /// </summary>
        public Transform SpawnPoint => _spawnPoint != null ? _spawnPoint : transform;
        public Transform WaitingPoint => _waitingPoint != null ? _waitingPoint : transform;
        public Transform BeachEntrancePoint => _beachEntrancePoint != null ? _beachEntrancePoint : transform;
        public Transform RejectExitPoint => _rejectExitPoint != null ? _rejectExitPoint : transform;
        public Transform WaterPoint => _waterPoint != null ? _waterPoint : transform;
        public Transform[] WaterPoints => _waterPoints;
        public Transform[] BeachRelaxSpots => _beachRelaxSpots;

        /// <summary>
        /// False until Construct has supplied a controller.
        /// </summary>
        public bool HasWaitingVisitor => _controller != null && _controller.HasWaitingVisitor;

        public string PromptText
        {
            get
            {
                if (_controller != null && _controller.HasWaitingVisitor)
                {
                    int price = _controller.GetWaitingVisitorTicketPrice();
                    return $"[E] Впустить (+{price}$) | [ПКМ] Отказать";
                }

                // When a day/night cycle is present, phases are not driven from the checkpoint, so
                // there is no prompt apart from the visitor one.
                if (_dayNightCycle != null)
                    return string.Empty;

                // Если нет guests, показываем кнопку открытия смены
                if (_levelStateMachine != null)
                {
                    switch (_levelStateMachine.CurrentPhase.CurrentValue)
                    {
                        case LevelPhase.Prep:
                            return "[E] Открыть пляж для туристов";
                        case LevelPhase.BeachOpen:
                            return string.Empty;
                        case LevelPhase.BeachClosing:
                            return "[E] Вызвать Инспектора (Итоги дня)";
                        case LevelPhase.Inspection:
                            return "[Идет инспекция...]";
                    }
                }

                // Shown when there is no level state machine, or its phase matches none of the
                // cases above.
                return "[КПП]";
            }
        }

        public bool IsPromptAvailable
        {
            get
            {
                // These checks mirror PromptText. Note that the "[КПП]" fallback text is never
                // marked available, because this getter returns false in that case.
                if (HasWaitingVisitor)
                    return true;

                if (_dayNightCycle != null)
                    return false;

                if (_levelStateMachine != null)
                {
                    var phase = _levelStateMachine.CurrentPhase.CurrentValue;
                    return phase == LevelPhase.Prep || phase == LevelPhase.BeachClosing;
                }

                return false;
            }
        }

        [Inject]
        public void Construct(
            IInputService inputService,
            IPlayerRegistry playerRegistry,
            CheckpointController controller,
            [Inject(Optional = true)] ILevelStateMachine levelStateMachine,
            [Inject(Optional = true)] IDayNightCycle dayNightCycle)
        {
            _inputService = inputService;
            _playerRegistry = playerRegistry;
            _controller = controller;
            _levelStateMachine = levelStateMachine;
            _dayNightCycle = dayNightCycle;

            // The controller gets a reference back to this view, so it can read the waypoints and
            // spawn spots.
            _controller.SetView(this);

            // The secondary action is a global input stream, so the handler itself has to check
            // that this checkpoint is the player's current target.
            _inputService.OnSecondaryActionDown
                .Subscribe(_ => OnSecondaryActionPressed())
                .AddTo(_disposables);
        }

        public void Interact()
        {
            // With a day/night cycle injected and no visitor waiting, interacting does nothing.
            if (_controller != null && _controller.HasWaitingVisitor)
            {
                _controller.AllowCurrentVisitor();
            }
            else if (_dayNightCycle == null)
            {
                _levelStateMachine?.AdvanceToNextPhase();
            }
        }

        private void OnSecondaryActionPressed()
        {
            var player = _playerRegistry?.CurrentPlayer?.CurrentValue;
            // Ignores the press unless there is a current player whose interaction target is this
            // checkpoint, compared by reference.
            if (player?.Interaction == null || player.Interaction.CurrentTarget.CurrentValue != (IInteractable)this)
                return;

            if (_controller != null && _controller.HasWaitingVisitor)
            {
                _controller.RejectCurrentVisitor();
            }
        }

        public Vector3 GetRandomRelaxSpot()
        {
            if (_beachRelaxSpots != null && _beachRelaxSpots.Length > 0)
            {
                int index = UnityEngine.Random.Range(0, _beachRelaxSpots.Length);
                // A null entry at the chosen index falls through to the forward fallback; no other
                // index is tried.
                if (_beachRelaxSpots[index] != null)
                    return _beachRelaxSpots[index].position;
            }

            // Fallback: 5 units ahead of the checkpoint along its forward axis.
            return transform.position + transform.forward * 5f;
        }

        public Vector3 GetRandomWaterSpot()
        {
            Vector3 targetPoint;

            if (_waterPoints != null && _waterPoints.Length > 0)
            {
                // Null slots are filtered out first, so the random pick only lands on assigned
                // points.
                var validPoints = System.Array.FindAll(_waterPoints, p => p != null);
                if (validPoints.Length > 0)
                {
                    targetPoint = validPoints[UnityEngine.Random.Range(0, validPoints.Length)].position;
                }
                else
                {
                    targetPoint = WaterPoint.position;
                }
            }
            else
            {
                targetPoint = WaterPoint.position;
            }

            // Spreads visitors up to 3.5 units around the chosen point on the X/Z plane. For
            // example, a circle offset of (2, -1) moves a target at (10, 0, 20) to (12, 0, 19)
            // before NavMesh sampling.
            Vector2 randomCircle = UnityEngine.Random.insideUnitCircle * 3.5f;
            if (UnityEngine.AI.NavMesh.SamplePosition(targetPoint + new Vector3(randomCircle.x, 0, randomCircle.y), out var hit, 5.0f, UnityEngine.AI.NavMesh.AllAreas))
            {
                return hit.position;
            }

            // If no NavMesh point lies within 5 units of the offset position, the unoffset target
            // is returned.
            return targetPoint;
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }

        private void OnDestroy()
        {
            // Ties the input subscription to the object's lifetime, so the handler stops after the
            // object is destroyed.
            Dispose();
        }
    }
}
