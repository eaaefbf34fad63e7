/*
 * Declares a type-keyed registry of HUD, popup and system views, along with asynchronous popup
 * opening and closing and a cursor-lock switch.
 */
using Cysharp.Threading.Tasks;
using R3;
using UnityEngine;

namespace BeachChaos.Services.UI
{
    public interface IUIService
    {
        /// <summary>
        /// Read-only reactive flag, so callers can subscribe to whether a popup is open without
        /// being able to set it.
        /// </summary>
        ReadOnlyReactiveProperty<bool> IsAnyPopupOpen { get; }
        void SetCursorLockEnabled(bool isEnabled);
        void RegisterHud<T>(T hud) where T : UIHudView;
        void RegisterPopup<T>(T popup) where T : UIPopupView;
        void RegisterSystem<T>(T systemView) where T : UISystemView;
        void UnregisterPopup<T>(T popup) where T : UIPopupView;
        void ClearScenePopups();
        T GetHud<T>() where T : UIHudView;
        T GetSystem<T>() where T : UISystemView;
        bool IsPopupRegistered<T>() where T : UIPopupView;
        UniTask<T> OpenPopupAsync<T>() where T : UIPopupView;
        UniTask CloseTopPopupAsync();
        UniTask CloseAllPopupsAsync();
    }
}
