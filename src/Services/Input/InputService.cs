/*
 * Turns Unity Input System actions into R3 streams. Continuous inputs become reactive properties,
 * presses become subjects, and the public members expose them read-only. Three key actions are
 * built in code beside the generated action class. Lock and UpdateMapState form a gate over a set
 * of lock sources. While any source is held, the Player map is off except Inventory, the UI map is
 * on, the extra keys are off, and held inputs are reset with matching release events. The Global
 * map, which carries Esc, is enabled once and stays on throughout.
 */
using System;
using System.Collections.Generic;
using R3;
using UnityEngine;
using UnityEngine.InputSystem;

namespace BeachChaos.Services.Input
{
    public class InputService : IInputService, IDisposable
    {
        /// <summary>
        /// Actions created in code rather than taken from the generated map, so UpdateMapState has
        /// to enable and disable them separately from the Player map.
        /// </summary>
        private readonly InputAction _whistleAction;
        private readonly InputAction _detectorModeAction;
        private readonly InputAction _detectorFilterAction;
        private readonly InputSystem_Actions _actions;

        /// <summary>
        /// Move and Look keep the latest vector and return to zero on cancel or lock, so a released
        /// stick never leaves a stale value.
        /// </summary>
        private readonly ReactiveProperty<Vector2> _move = new ReactiveProperty<Vector2>(Vector2.zero);
        private readonly ReactiveProperty<Vector2> _look = new ReactiveProperty<Vector2>(Vector2.zero);
        private readonly ReactiveProperty<bool> _isSprinting = new ReactiveProperty<bool>(false);
        private readonly Subject<Unit> _jumpSubject = new Subject<Unit>();
        private readonly Subject<Unit> _interactSubject = new Subject<Unit>();
        private readonly Subject<Unit> _useToolSubject = new Subject<Unit>();
        /// <summary>
        /// These held flags pair with the down and up subjects below. Whenever a flag is cleared,
        /// an up event is also sent, so listeners see matching pairs.
        /// </summary>
        private readonly ReactiveProperty<bool> _isPrimaryActionHeld = new ReactiveProperty<bool>(false);
        private readonly ReactiveProperty<bool> _isSecondaryActionHeld = new ReactiveProperty<bool>(false);
        private readonly Subject<Unit> _primaryDownSubject = new Subject<Unit>();
        private readonly Subject<Unit> _primaryUpSubject = new Subject<Unit>();
        private readonly Subject<Unit> _secondaryDownSubject = new Subject<Unit>();
        private readonly Subject<Unit> _secondaryUpSubject = new Subject<Unit>();
        /// <summary>
        /// Carries a zero-based slot index from 0 to 2.
        /// </summary>
        private readonly Subject<int> _quickSlotSubject = new Subject<int>();
        private readonly Subject<float> _scrollWheelSubject = new Subject<float>();
        private readonly Subject<Unit> _escSubject = new Subject<Unit>();
        private readonly Subject<Unit> _inventorySubject = new Subject<Unit>();
        private readonly Subject<Unit> _whistleSubject = new Subject<Unit>();
        private readonly Subject<Unit> _detectorModeSubject = new Subject<Unit>();
        private readonly Subject<Unit> _detectorFilterSubject = new Subject<Unit>();
        /// <summary>
        /// Lock owners. A source locked twice is stored once, so disposing either returned handle
        /// releases it.
        /// </summary>
        private readonly HashSet<object> _locks = new HashSet<object>();
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public ReadOnlyReactiveProperty<Vector2> Move => _move;
        public ReadOnlyReactiveProperty<Vector2> Look => _look;
        public ReadOnlyReactiveProperty<bool> IsSprinting => _isSprinting;
        public Observable<Unit> OnJump => _jumpSubject;
        public Observable<Unit> OnInteract => _interactSubject;
        public Observable<Unit> OnUseTool => _useToolSubject;
        public ReadOnlyReactiveProperty<bool> IsPrimaryActionHeld => _isPrimaryActionHeld;
        public ReadOnlyReactiveProperty<bool> IsSecondaryActionHeld => _isSecondaryActionHeld;
        public Observable<Unit> OnPrimaryActionDown => _primaryDownSubject;
        public Observable<Unit> OnPrimaryActionUp => _primaryUpSubject;
        public Observable<Unit> OnSecondaryActionDown => _secondaryDownSubject;
        public Observable<Unit> OnSecondaryActionUp => _secondaryUpSubject;
        public Observable<int> OnQuickSlotSelect => _quickSlotSubject;
        public Observable<float> OnScrollWheel => _scrollWheelSubject;
        public Observable<Unit> OnEsc => _escSubject;
        public Observable<Unit> OnInventory => _inventorySubject;
        public Observable<Unit> OnWhistle => _whistleSubject;
        public Observable<Unit> OnDetectorModeToggle => _detectorModeSubject;
        public Observable<Unit> OnDetectorFilterToggle => _detectorFilterSubject;

        public InputService()
        {
            _actions = new InputSystem_Actions();
            _whistleAction = new InputAction("Whistle", InputActionType.Value, "<Keyboard>/f");
            _detectorModeAction = new InputAction("DetectorMode", InputActionType.Value, "<Keyboard>/tab");
            _detectorFilterAction = new InputAction("DetectorFilter", InputActionType.Value, "<Keyboard>/r");
            // UpdateMapState runs after binding. With no locks, it enables the Player map and the
            // extra keys, so input works from the start.
            BindActions();
            UpdateMapState();
        }

        private void BindActions()
        {
            // Moving to zero on cancel matters because performed fires only while the value is
            // non-zero.
            _actions.Player.Move.performed += ctx => _move.Value = ctx.ReadValue<Vector2>();
            _actions.Player.Move.canceled += _ => _move.Value = Vector2.zero;
            _actions.Player.Look.performed += ctx => _look.Value = ctx.ReadValue<Vector2>();
            _actions.Player.Look.canceled += _ => _look.Value = Vector2.zero;
            _actions.Player.Sprint.performed += _ => _isSprinting.Value = true;
            _actions.Player.Sprint.canceled += _ => _isSprinting.Value = false;
            _actions.Player.Jump.performed += _ => _jumpSubject.OnNext(Unit.Default);
            _actions.Player.Interact.performed += _ => _interactSubject.OnNext(Unit.Default);

            // Attack uses three phases. Started marks the button held and emits down, performed
            // emits the tool use, and canceled clears held and emits up.
            _actions.Player.Attack.started += _ =>
            {
                _isPrimaryActionHeld.Value = true;
                _primaryDownSubject.OnNext(Unit.Default);
            };
            _actions.Player.Attack.performed += _ => _useToolSubject.OnNext(Unit.Default);
            _actions.Player.Attack.canceled += _ =>
            {
                _isPrimaryActionHeld.Value = false;
                _primaryUpSubject.OnNext(Unit.Default);
            };

            // The secondary action has no performed handler, so it only reports held, down and up.
            _actions.Player.SecondaryAction.started += _ =>
            {
                _isSecondaryActionHeld.Value = true;
                _secondaryDownSubject.OnNext(Unit.Default);
            };
            _actions.Player.SecondaryAction.canceled += _ =>
            {
                _isSecondaryActionHeld.Value = false;
                _secondaryUpSubject.OnNext(Unit.Default);
            };

            // The three quick-slot actions share one stream and are told apart by index.
            _actions.Player.QuickSlot1.performed += _ => _quickSlotSubject.OnNext(0);
            _actions.Player.QuickSlot2.performed += _ => _quickSlotSubject.OnNext(1);
            _actions.Player.QuickSlot3.performed += _ => _quickSlotSubject.OnNext(2);
            // The raw scroll value is passed on as read; there is no scaling or sign handling
            // here.
            _actions.Player.MouseScroll.performed += ctx => _scrollWheelSubject.OnNext(ctx.ReadValue<float>());
            _actions.Player.Inventory.performed += _ => _inventorySubject.OnNext(Unit.Default);

            _whistleAction.performed += _ => _whistleSubject.OnNext(Unit.Default);
            _detectorModeAction.performed += _ => _detectorModeSubject.OnNext(Unit.Default);
            _detectorFilterAction.performed += _ => _detectorFilterSubject.OnNext(Unit.Default);

            // Global is enabled here once, and UpdateMapState never touches it, so Esc keeps
            // firing while input is locked.
            _actions.Global.Esc.performed += _ => _escSubject.OnNext(Unit.Default);
            _actions.Global.Enable();
        }

        /// <summary>
        /// Adds the source and returns a handle that removes it and reevaluates the maps. The maps
        /// unlock only when the set is empty. For example, after two different sources lock,
        /// disposing one leaves a count of 1, so the Player map stays off.
        /// </summary>
        public IDisposable Lock(object source)
        {
            _locks.Add(source);
            UpdateMapState();
            return Disposable.Create(() =>
            {
                _locks.Remove(source);
                UpdateMapState();
            });
        }

        private void UpdateMapState()
        {
            if (_locks.Count > 0)
            {
                // The whole Player map is disabled first, and Inventory is then re-enabled, so the
                // inventory key still fires OnInventory while locked.
                _actions.Player.Disable();
                _actions.Player.Inventory.Enable();
                _actions.UI.Enable();
                _whistleAction.Disable();
                _detectorModeAction.Disable();
                _detectorFilterAction.Disable();
                // Move and Look are zeroed so consumers see no leftover movement or look while
                // locked.
                _move.Value = Vector2.zero;
                _look.Value = Vector2.zero;

                // A flag that is still set is cleared and an up event sent, so no down seen by
                // listeners is left unpaired. Checking the flag first avoids a second up if
                // canceled already sent one.
                if (_isSecondaryActionHeld.Value)
                {
                    _isSecondaryActionHeld.Value = false;
                    _secondaryUpSubject.OnNext(Unit.Default);
                }

                if (_isPrimaryActionHeld.Value)
                {
                    _isPrimaryActionHeld.Value = false;
                    _primaryUpSubject.OnNext(Unit.Default);
                }
            }
            else
            {
                // UI is turned off before Player is turned on. Enabling Player also turns
                // Inventory back on with the rest of the map.
                _actions.UI.Disable();
                _actions.Player.Enable();
                _whistleAction.Enable();
                _detectorModeAction.Enable();
                _detectorFilterAction.Enable();
            }
        }

        public void Dispose()
        {
            // Actions are disabled before they are disposed, and the streams are disposed last, so
            // no callback can push into a disposed subject.
            _disposables.Dispose();

            _whistleAction.Disable();
            _whistleAction.Dispose();
            _detectorModeAction.Disable();
            _detectorModeAction.Dispose();
            _detectorFilterAction.Disable();
            _detectorFilterAction.Dispose();
            // Disabling the generated wrapper turns off all of its maps, Global included.
            _actions.Disable();
            _actions.Dispose();

            _move.Dispose();
            _look.Dispose();
            _isSprinting.Dispose();
            _jumpSubject.Dispose();
            _interactSubject.Dispose();
            _useToolSubject.Dispose();
            _isPrimaryActionHeld.Dispose();
            _isSecondaryActionHeld.Dispose();
            _primaryDownSubject.Dispose();
            _primaryUpSubject.Dispose();
            _secondaryDownSubject.Dispose();
            _secondaryUpSubject.Dispose();
            _quickSlotSubject.Dispose();
            _scrollWheelSubject.Dispose();
            _escSubject.Dispose();
            _inventorySubject.Dispose();
            _whistleSubject.Dispose();
            _detectorModeSubject.Dispose();
            _detectorFilterSubject.Dispose();
        }
    }
}
