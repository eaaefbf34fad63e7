/*
 * Contract for player input. Movement, look and held buttons are reactive values, and presses are
 * event streams. A lock takes a source object and returns a disposable handle.
 */
using UnityEngine;
using R3;
using System;

namespace BeachChaos.Services.Input
{
    public interface IInputService
    {
        // Движение и камера
        ReadOnlyReactiveProperty<Vector2> Move { get; }
        ReadOnlyReactiveProperty<Vector2> Look { get; }
        ReadOnlyReactiveProperty<bool> IsSprinting { get; }
        
        // Действия
        Observable<Unit> OnJump { get; }
        Observable<Unit> OnInteract { get; }
        Observable<Unit> OnUseTool { get; }

        // Тактические действия
        ReadOnlyReactiveProperty<bool> IsPrimaryActionHeld { get; }
        ReadOnlyReactiveProperty<bool> IsSecondaryActionHeld { get; }
        Observable<Unit> OnPrimaryActionDown { get; }
        Observable<Unit> OnPrimaryActionUp { get; }
        Observable<Unit> OnSecondaryActionDown { get; }
        Observable<Unit> OnSecondaryActionUp { get; }
        /// <summary>
        /// Quick-slot selection carries an int, and the scroll wheel carries a float.
        /// </summary>
        Observable<int> OnQuickSlotSelect { get; }
        Observable<float> OnScrollWheel { get; }
        Observable<Unit> OnEsc { get; }
        Observable<Unit> OnInventory { get; }
        Observable<Unit> OnWhistle { get; }

        Observable<Unit> OnDetectorModeToggle { get; }
        Observable<Unit> OnDetectorFilterToggle { get; }

        // Блокировка ввода
        IDisposable Lock(object source);
    }
}
