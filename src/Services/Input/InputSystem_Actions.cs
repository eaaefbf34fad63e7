/*
 * Builds the Player, UI and Global input maps in code and exposes them through small struct
 * wrappers that hold only the map and look each action up by name on every access. Enabling is
 * done one map at a time through the wrappers, while Disable and Dispose on the class act on all
 * three maps. The UI map has no actions, and the Global wrapper has no Disable of its own.
 */
using System;
using UnityEngine.InputSystem;

/// <summary>
/// The Input System's wrapper for the project's actions: the Player, UI and Global maps with their
/// default keys (WASD, mouse, Shift, Space, E, LMB, RMB, 1-3, wheel, I, Esc).
/// </summary>
public partial class @InputSystem_Actions : IDisposable
{
    private readonly InputActionMap m_Player;
    private readonly InputActionMap m_UI;
    private readonly InputActionMap m_Global;

    public InputSystem_Actions()
    {
        m_Player = new InputActionMap("Player");
        // The 2DVector composite turns the four keys into one Vector2, W and S on y, A and D on x;
        // its default digital-normalized mode makes W and D together about (0.71, 0.71) and not
        // (1, 1).
        m_Player.AddAction("Move", InputActionType.Value).AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/w")
            .With("Down", "<Keyboard>/s")
            .With("Left", "<Keyboard>/a")
            .With("Right", "<Keyboard>/d");
        // Mouse delta is the pointer's movement since the last update, not its position.
        m_Player.AddAction("Look", InputActionType.Value, "<Mouse>/delta");
        m_Player.AddAction("Sprint", InputActionType.Button, "<Keyboard>/leftShift");
        m_Player.AddAction("Jump", InputActionType.Button, "<Keyboard>/space");
        m_Player.AddAction("Interact", InputActionType.Button, "<Keyboard>/e");
        m_Player.AddAction("Attack", InputActionType.Button, "<Mouse>/leftButton");
        m_Player.AddAction("SecondaryAction", InputActionType.Button, "<Mouse>/rightButton");
        m_Player.AddAction("QuickSlot1", InputActionType.Button, "<Keyboard>/1");
        m_Player.AddAction("QuickSlot2", InputActionType.Button, "<Keyboard>/2");
        m_Player.AddAction("QuickSlot3", InputActionType.Button, "<Keyboard>/3");
        // Binding scroll/y reads only the vertical wheel axis, so this action gives a single
        // float.
        m_Player.AddAction("MouseScroll", InputActionType.Value, "<Mouse>/scroll/y");
        m_Player.AddAction("Inventory", InputActionType.Button, "<Keyboard>/i");

        // Created empty so the UI wrapper can still enable and disable a real map.
        m_UI = new InputActionMap("UI");

        m_Global = new InputActionMap("Global");
        m_Global.AddAction("Esc", InputActionType.Button, "<Keyboard>/escape");
    }

    public void Dispose()
    {
        m_Player.Dispose();
        m_UI.Dispose();
        m_Global.Dispose();
    }

    /// <summary>
    /// This is the only way to disable the Global map, since its wrapper offers only Enable.
    /// </summary>
    public void Disable()
    {
        m_Player.Disable();
        m_UI.Disable();
        m_Global.Disable();
    }

    // Player
    public struct PlayerActions
    {
        private readonly InputActionMap m_Map;
        public PlayerActions(InputActionMap map) { m_Map = map; }
        /// <summary>
        /// FindAction returns null for a name not added in the constructor, so renaming an action
        /// there without renaming it here gives a null action.
        /// </summary>
        public InputAction @Move => m_Map.FindAction("Move");
        public InputAction @Look => m_Map.FindAction("Look");
        public InputAction @Sprint => m_Map.FindAction("Sprint");
        public InputAction @Jump => m_Map.FindAction("Jump");
        public InputAction @Interact => m_Map.FindAction("Interact");
        public InputAction @Attack => m_Map.FindAction("Attack");
        public InputAction @SecondaryAction => m_Map.FindAction("SecondaryAction");
        public InputAction @QuickSlot1 => m_Map.FindAction("QuickSlot1");
        public InputAction @QuickSlot2 => m_Map.FindAction("QuickSlot2");
        public InputAction @QuickSlot3 => m_Map.FindAction("QuickSlot3");
        public InputAction @MouseScroll => m_Map.FindAction("MouseScroll");
        public InputAction @Inventory => m_Map.FindAction("Inventory");
        public void Enable() { m_Map.Enable(); }
        public void Disable() { m_Map.Disable(); }
    }
    /// <summary>
    /// Each read makes a new wrapper, but all of them share the same map, so enabling through one
    /// is seen through any other.
    /// </summary>
    public PlayerActions @Player => new PlayerActions(m_Player);

    // UI
    public struct UIActions
    {
        private readonly InputActionMap m_Map;
        public UIActions(InputActionMap map) { m_Map = map; }
        public void Enable() { m_Map.Enable(); }
        public void Disable() { m_Map.Disable(); }
    }
    public UIActions @UI => new UIActions(m_UI);

    // Global
    public struct GlobalActions
    {
        private readonly InputActionMap m_Map;
        public GlobalActions(InputActionMap map) { m_Map = map; }
        public InputAction @Esc => m_Map.FindAction("Esc");
        public void Enable() { m_Map.Enable(); }
    }
    public GlobalActions @Global => new GlobalActions(m_Global);
}
