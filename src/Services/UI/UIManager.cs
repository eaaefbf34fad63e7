/*
 * Keeps registries of HUD, popup and system views keyed by type, plus a stack of open popups.
 * Opening a popup pushes it and brings it to the front; closing pops the top one or all of them. A
 * reactive flag tracks whether any popup is open, and each change of it updates the cursor and
 * takes or releases an input lock. Escape closes the top popup, or opens the pause popup when none
 * is open and it is registered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cysharp.Threading.Tasks;
using R3;
using Zenject;

namespace BeachChaos.Services.UI
{
    public class UIManager : IUIService, IDisposable
    {
        private readonly Dictionary<Type, UIHudView> _huds = new Dictionary<Type, UIHudView>();
        private readonly Dictionary<Type, UIPopupView> _popups = new Dictionary<Type, UIPopupView>();
        private readonly Dictionary<Type, UISystemView> _systems = new Dictionary<Type, UISystemView>();
        /// <summary>
        /// Open popups in opening order. The top one is what Escape and CloseTopPopupAsync close.
        /// </summary>
        private readonly Stack<UIPopupView> _popupStack = new Stack<UIPopupView>();

        private readonly ReactiveProperty<bool> _isAnyPopupOpen = new ReactiveProperty<bool>(false);
        public ReadOnlyReactiveProperty<bool> IsAnyPopupOpen => _isAnyPopupOpen;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// While false, the cursor is kept unlocked and visible whether or not a popup is open.
        /// </summary>
        private bool _cursorLockEnabled = true;
        /// <summary>
        /// Held while any popup is open. It is taken from the input service when the flag becomes
        /// true and disposed when it becomes false.
        /// </summary>
        private IDisposable _inputLock;

        public UIManager([InjectOptional] Input.IInputService inputService = null)
        {
            _isAnyPopupOpen
                .Subscribe(isOpen =>
                {
                    UpdateCursorState(isOpen);
                    if (isOpen)
                    {
                        // ??= keeps a single lock if true is reported again, so a second lock is
                        // not taken while one is held.
                        _inputLock ??= inputService?.Lock(this);
                    }
                    else
                    {
                        _inputLock?.Dispose();
                        _inputLock = null;
                    }
                })
                .AddTo(_disposables);

            if (inputService != null)
            {
                inputService.OnEsc
                    .Subscribe(_ =>
                    {
                        // With a popup open, Escape closes only the top one. With none open, it
                        // opens the pause popup if that is registered, and otherwise does nothing.
                        if (_isAnyPopupOpen.CurrentValue)
                        {
                            CloseTopPopupAsync().Forget();
                        }
                        else if (_popups.ContainsKey(typeof(Gameplay.UI.PausePopupView)))
                        {
                            OpenPopupAsync<Gameplay.UI.PausePopupView>().Forget();
                        }
                    })
                    .AddTo(_disposables);
            }
        }

        public void SetCursorLockEnabled(bool isEnabled)
        {
            _cursorLockEnabled = isEnabled;
            UpdateCursorState(_isAnyPopupOpen.CurrentValue);
        }

        private void UpdateCursorState(bool isPopupOpen)
        {
            if (!_cursorLockEnabled)
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
                return;
            }

            // With locking enabled, an open popup gives an unlocked, visible cursor. With no popup
            // open, the cursor is locked and hidden.
            Cursor.lockState = isPopupOpen ? CursorLockMode.None : CursorLockMode.Locked;
            Cursor.visible = isPopupOpen;
        }

        /// <summary>
        /// Keyed by the generic argument, not the runtime type, so a view registered as a base type
        /// is found only under that base type. A second registration for the same type replaces the
        /// first.
        /// </summary>
        public void RegisterHud<T>(T hud) where T : UIHudView
        {
            _huds[typeof(T)] = hud;
        }

        public void RegisterPopup<T>(T popup) where T : UIPopupView
        {
            _popups[typeof(T)] = popup;
        }

        public void RegisterSystem<T>(T systemView) where T : UISystemView
        {
            _systems[typeof(T)] = systemView;
        }

        /// <summary>
        /// Removes the entry only if it still holds this instance, so a departing view does not
        /// remove a newer view registered under the same type.
        /// </summary>
        public void UnregisterPopup<T>(T popup) where T : UIPopupView
        {
            if (_popups.TryGetValue(typeof(T), out var current) && current == popup)
            {
                _popups.Remove(typeof(T));
            }
        }

        /// <summary>
        /// Drops every popup without hiding it and empties the stack. Setting the flag to false
        /// releases the input lock and updates the cursor.
        /// </summary>
        public void ClearScenePopups()
        {
            _popups.Clear();
            _popupStack.Clear();
            _isAnyPopupOpen.Value = false;
        }

        public T GetHud<T>() where T : UIHudView
        {
            return _huds.TryGetValue(typeof(T), out var hud) ? (T)hud : null;
        }

        public T GetSystem<T>() where T : UISystemView
        {
            return _systems.TryGetValue(typeof(T), out var systemView) ? (T)systemView : null;
        }

        public bool IsPopupRegistered<T>() where T : UIPopupView
        {
            return _popups.ContainsKey(typeof(T));
        }

        public async UniTask<T> OpenPopupAsync<T>() where T : UIPopupView
        {
            if (!_popups.TryGetValue(typeof(T), out var popup))
            {
                throw new InvalidOperationException($"Popup of type {typeof(T).Name} is not registered.");
            }

            // Reopening a popup already on the stack is a no-op, so it is never pushed twice.
            if (_popupStack.Contains(popup))
            {
                return (T)popup;
            }

            // The popup is pushed and the flag raised before the show animation is awaited. A
            // repeat call during the fade therefore returns early, and Escape can close the popup
            // mid-fade.
            _popupStack.Push(popup);
            popup.transform.SetAsLastSibling();
            // Climbs to the ancestor whose parent has a Canvas, so the popup's whole branch is
            // drawn on top. For example, with Canvas > Popups > Pause, Pause moves last among
            // Popups, then Popups moves last under Canvas.
            Transform rootAncestor = popup.transform;
            while (rootAncestor.parent != null && rootAncestor.parent.GetComponent<Canvas>() == null)
            {
                rootAncestor = rootAncestor.parent;
            }
            rootAncestor.SetAsLastSibling();
            _isAnyPopupOpen.Value = true;

            await popup.ShowAsync();
            return (T)popup;
        }

        public async UniTask CloseTopPopupAsync()
        {
            if (_popupStack.Count == 0)
            {
                return;
            }

            // Popped before the hide is awaited, so a repeat call during the fade closes the next
            // popup down. Null entries are skipped.
            UIPopupView popup = _popupStack.Pop();
            if (popup != null)
            {
                await popup.HideAsync();
            }

            // Updated only after the hide finishes, so the cursor and input stay released during
            // the fade-out.
            _isAnyPopupOpen.Value = _popupStack.Count > 0;
        }

        public async UniTask CloseAllPopupsAsync()
        {
            // Hides one popup at a time from the top down, waiting for each fade before the next.
            while (_popupStack.Count > 0)
            {
                UIPopupView popup = _popupStack.Pop();
                if (popup != null)
                {
                    await popup.HideAsync();
                }
            }

            _isAnyPopupOpen.Value = false;
        }

        public void Dispose()
        {
            // Releases a held input lock before ending the subscriptions, so disposing while a
            // popup is open does not leave input locked.
            _inputLock?.Dispose();
            _inputLock = null;
            _disposables.Dispose();
            _isAnyPopupOpen?.Dispose();
        }
    }
}
