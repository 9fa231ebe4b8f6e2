/*
 * Turns named game inputs such as "FirePrimary" or "Horizontal" into values for a given player
 * number, checking the keyboard first and falling back to OUYA controller buttons, D-pad and left
 * stick. The public Get methods hand device-specific readers, held in delegates, to shared
 * helpers, so pressed, released and raw variants all use one name-to-key mapping. Player 2 uses
 * the left side of the keyboard (WASD, left modifiers). Any other number uses the arrows and
 * right-side keys. The same integer is also cast directly to the controller player enum.
 */
using UnityEngine;

public static class InputManager
{
    public static bool anyKey { get { return Input.anyKey; } }

    public static void ResetInputAxes()
    {
        Input.ResetInputAxes();
    }

    #region Private delegated functions

    /// <summary>
    /// These delegates let GetButton and GetButtonUp, or GetAxis and GetAxisRaw, share one mapping
    /// path while choosing the pressed, released or raw reading.
    /// </summary>
    delegate float AxisAction(OuyaSDK.KeyEnum keyCode, OuyaSDK.OuyaPlayer player);
    delegate bool ButtonAction(OuyaSDK.KeyEnum keyCode, OuyaSDK.OuyaPlayer player);
    delegate bool KeyboardAction(KeyCode code);

    #endregion

    #region Private functions

    // Implement DPAD axis' since Unity doesn't like to return them
    static float DpadAxis(OuyaSDK.OuyaPlayer player, OuyaSDK.KeyEnum positive, OuyaSDK.KeyEnum negative)
    {
        // If both directions are held, the positive one wins and returns 1.
        if (OuyaExampleCommon.GetButton(positive, player))
            return 1;
        else if (OuyaExampleCommon.GetButton(negative, player))
            return -1;

        return 0;
    }

    /// <summary>
    /// Returns false for names it does not map, so the caller then falls through to the controller.
    /// </summary>
    static bool KeyboardButton(string input, int playerNumber, KeyboardAction action)
    {
        switch (input)
        {
            case "FirePrimary":
                // Only playerNumber 2 selects the left-hand key; every other value, including 1 or
                // 0, selects the right-hand key.
                return action(playerNumber == 2 ? KeyCode.LeftShift : KeyCode.Return);
            case "FireSecondary":
                return action(playerNumber == 2 ? KeyCode.LeftControl : KeyCode.RightControl);
            case "Propulsion":
                return action(playerNumber == 2 ? KeyCode.W : KeyCode.UpArrow);
            case "Back":
            // Back and Pause share one key per player, so that key triggers both inputs.
            case "Pause":
                return action(playerNumber == 2 ? KeyCode.Backspace : KeyCode.Escape);
        }

        return false;
    }

    /// <summary>
    /// Digital keyboard axis: yields 1, -1 or 0, and 0 for any name other than Vertical or
    /// Horizontal. Up or right wins when both opposing keys are held.
    /// </summary>
    static float KeyboardAxis(string input, int playerNumber)
    {
        float val = 0f;

        switch (input)
        {
            case "Vertical":
                if (playerNumber == 2)
                {
                    if (Input.GetKey(KeyCode.W))
                        val = 1;
                    else if (Input.GetKey(KeyCode.S))
                        val = -1;
                }
                else
                {
                    if (Input.GetKey(KeyCode.UpArrow))
                        val = 1;
                    else if (Input.GetKey(KeyCode.DownArrow))
                        val = -1;
                }
                break;
            case "Horizontal":
                if (playerNumber == 2)
                {
                    if (Input.GetKey(KeyCode.D))
                        val = 1;
                    else if (Input.GetKey(KeyCode.A))
                        val = -1;
                }
                else
                {
                    if (Input.GetKey(KeyCode.RightArrow))
                        val = 1;
                    else if (Input.GetKey(KeyCode.LeftArrow))
                        val = -1;
                }
                break;
        }

        return val;
    }

    #endregion

    #region Public functions

    public static float GetAxis(string inputName, int playerNumber)
    {
        // Same mapping as GetAxisRaw; only the stick reader handed to GetAxisWithDelegate differs.
        return GetAxisWithDelegate(inputName, playerNumber, OuyaExampleCommon.GetAxis);
    }

    public static float GetAxisRaw(string inputName, int playerNumber)
    {
        return GetAxisWithDelegate(inputName, playerNumber, OuyaExampleCommon.GetAxisRaw);
    }

    private static float GetAxisWithDelegate(string inputName, int playerNumber, AxisAction action)
    {
        // The player number is cast without a range check; the same integer also drives
        // KeyboardAxis.
        OuyaSDK.OuyaPlayer ouyaPlayer = (OuyaSDK.OuyaPlayer)playerNumber;
        float key = KeyboardAxis(inputName, playerNumber);
        // Any nonzero keyboard value returns at once, so the controller is ignored while a mapped
        // key is held.
        if (key != 0)
            return key;
        
        switch (inputName)
        {
            case "Horizontal":
                // Dpad check for horizontal
                float dpadHoriz = DpadAxis(
                    ouyaPlayer,
                    OuyaSDK.KeyEnum.DPAD_RIGHT,
                    OuyaSDK.KeyEnum.DPAD_LEFT);
                // A pressed D-pad overrides the stick with a full 1 or -1. Holding only left gives
                // -1, whatever the stick reads.
                if (dpadHoriz != 0)
                    return dpadHoriz;

                // Dpad isn't being pressed, get axis for horiz
                return action(OuyaSDK.KeyEnum.AXIS_LS_X, ouyaPlayer);
            case "Vertical":
                // Dpad check for vertical
                float dpadVertical = DpadAxis(
                    ouyaPlayer,
                    OuyaSDK.KeyEnum.DPAD_UP,
                    OuyaSDK.KeyEnum.DPAD_DOWN);
                if (dpadVertical != 0)
                    return dpadVertical;

                // Dpad isn't being pressed, get axis for vertical
                return -action(OuyaSDK.KeyEnum.AXIS_LS_Y, ouyaPlayer);
            default:
                return 0f;
        }
    }

    public static bool GetButtonUp(string inputName, int playerNumber)
    {
        // True if either the mapped key or the mapped controller button was released this frame.
        return GetButtonWithDelegate(
            inputName,
            playerNumber,
            Input.GetKeyUp,
            OuyaExampleCommon.GetButtonUp);
    }

    public static bool GetButton(string inputName, int playerNumber)
    {
        return GetButtonWithDelegate(
            inputName,
            playerNumber,
            Input.GetKey,
            OuyaExampleCommon.GetButton);
    }

    private static bool GetButtonWithDelegate(
        string inputName,
        int playerNumber,
        KeyboardAction keyAction,
        ButtonAction buttAction)
    {
        OuyaSDK.OuyaPlayer ouyaPlayer = (OuyaSDK.OuyaPlayer)playerNumber;
        // Keyboard is checked first, and the || style short-circuit means controller readers run
        // only when no mapped key matches.
        if (KeyboardButton(inputName, playerNumber, keyAction))
            return true;

        switch (inputName)
        {
            case "FirePrimary":
                return buttAction(OuyaSDK.KeyEnum.BUTTON_O, ouyaPlayer);
            case "FireSecondary":
                return buttAction(OuyaSDK.KeyEnum.BUTTON_U, ouyaPlayer);
            case "Propulsion":
                // Any of the four shoulder buttons counts as Propulsion.
                return buttAction(OuyaSDK.KeyEnum.BUTTON_R1, ouyaPlayer) ||
                    buttAction(OuyaSDK.KeyEnum.BUTTON_R2, ouyaPlayer) ||
                    buttAction(OuyaSDK.KeyEnum.BUTTON_L1, ouyaPlayer) ||
                    buttAction(OuyaSDK.KeyEnum.BUTTON_L2, ouyaPlayer);
            case "Pause":
                // Either MENU or START triggers Pause, and A or B triggers Back. Unknown names
                // return false.
                return buttAction(OuyaSDK.KeyEnum.BUTTON_MENU, ouyaPlayer) ||
                    buttAction(OuyaSDK.KeyEnum.BUTTON_START, ouyaPlayer);
            case "Back":
                return buttAction(OuyaSDK.KeyEnum.BUTTON_A, ouyaPlayer) || buttAction(OuyaSDK.KeyEnum.BUTTON_B, ouyaPlayer);
            default:
                return false;
        }
    }

    #endregion
}
