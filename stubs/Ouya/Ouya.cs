// Stand-in for the OUYA SDK (OuyaSDK, OuyaExampleCommon): not the SDK's code. Virtual controllers per
// player that the example presses; the run is an OUYA only when the example says so.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class OuyaSDK
{
    public enum KeyEnum
    {
        BUTTON_O, BUTTON_U, BUTTON_A, BUTTON_B, BUTTON_L1, BUTTON_L2, BUTTON_R1, BUTTON_R2, BUTTON_MENU, BUTTON_START,
        DPAD_UP, DPAD_DOWN, DPAD_LEFT, DPAD_RIGHT, AXIS_LS_X, AXIS_LS_Y
    }

    public enum OuyaPlayer { none = 0, player1 = 1, player2 = 2, player3 = 3, player4 = 4 }

    public interface IMenuButtonUpListener { void OuyaMenuButtonUp(); }
    public interface IPauseListener { void OuyaOnPause(); }

    static bool ouya;
    static string[] joysticks = new string[0];
    internal static readonly List<IMenuButtonUpListener> menuListeners = new List<IMenuButtonUpListener>();
    static readonly List<IPauseListener> pauseListeners = new List<IPauseListener>();

    public static bool IsOUYA() { return ouya; }
    public static string[] Joysticks { get { return joysticks; } }

    public static void registerMenuButtonUpListener(IMenuButtonUpListener l) { menuListeners.Add(l); }
    public static void unregisterMenuButtonUpListener(IMenuButtonUpListener l) { menuListeners.Remove(l); }
    public static void registerPauseListener(IPauseListener l) { pauseListeners.Add(l); }
    public static void unregisterPauseListener(IPauseListener l) { pauseListeners.Remove(l); }

    /* Stand-in only: whether the run is on an OUYA, and the connected controllers' names */
    public static void SetConsole(bool isOuya, params string[] controllers)
    {
        ouya = isOuya;
        joysticks = controllers;
    }

    /* Stand-in only: the system's pause event */
    public static void SendPause()
    {
        foreach (IPauseListener l in pauseListeners.ToList()) l.OuyaOnPause();
    }

    internal static void ResetStandIn()
    {
        SetConsole(false);
        menuListeners.Clear();
        pauseListeners.Clear();
        OuyaExampleCommon.buttons.Clear();
        OuyaExampleCommon.axes.Clear();
    }
}

public static class OuyaExampleCommon
{
    /* (player, key) -> first frame held, first frame released */
    internal static readonly Dictionary<KeyValuePair<OuyaSDK.OuyaPlayer, OuyaSDK.KeyEnum>, KeyValuePair<int, int>> buttons =
        new Dictionary<KeyValuePair<OuyaSDK.OuyaPlayer, OuyaSDK.KeyEnum>, KeyValuePair<int, int>>();
    /* (player, axis) -> the value it is held at */
    internal static readonly Dictionary<KeyValuePair<OuyaSDK.OuyaPlayer, OuyaSDK.KeyEnum>, float> axes =
        new Dictionary<KeyValuePair<OuyaSDK.OuyaPlayer, OuyaSDK.KeyEnum>, float>();

    static KeyValuePair<OuyaSDK.OuyaPlayer, OuyaSDK.KeyEnum> Id(OuyaSDK.OuyaPlayer player, OuyaSDK.KeyEnum key)
    {
        return new KeyValuePair<OuyaSDK.OuyaPlayer, OuyaSDK.KeyEnum>(player, key);
    }

    static KeyValuePair<int, int> State(OuyaSDK.KeyEnum key, OuyaSDK.OuyaPlayer player)
    {
        KeyValuePair<int, int> s;
        buttons.TryGetValue(Id(player, key), out s);
        return s;
    }

    public static bool GetButton(OuyaSDK.KeyEnum key, OuyaSDK.OuyaPlayer player)
    {
        return Host.Held(State(key, player));
    }
    public static bool GetButtonUp(OuyaSDK.KeyEnum key, OuyaSDK.OuyaPlayer player) { return State(key, player).Value == Host.frame; }

    /* A pressed stick axis reads the value it is held at */
    public static float GetAxis(OuyaSDK.KeyEnum key, OuyaSDK.OuyaPlayer player)
    {
        return GetButton(key, player) ? axes[Id(player, key)] : 0f;
    }
    public static float GetAxisRaw(OuyaSDK.KeyEnum key, OuyaSDK.OuyaPlayer player) { return GetAxis(key, player); }

    /* Stand-in only: press a button (or hold a stick axis at a value) for one frame; releasing the menu button tells its listeners */
    public static void Press(int player, OuyaSDK.KeyEnum key, float value = 1f)
    {
        var id = Id((OuyaSDK.OuyaPlayer)player, key);
        buttons[id] = Host.OneFramePress();
        axes[id] = Mathf.Clamp(value, -1f, 1f);
        if (key == OuyaSDK.KeyEnum.BUTTON_MENU)
            Host.Later(2, () => { foreach (var l in OuyaSDK.menuListeners.ToList()) l.OuyaMenuButtonUp(); });
    }
}
