/*
 * Wraps UnityEngine.Input so that mouse buttons, mouse-button key codes and touches can be blocked
 * by index. Blocking is held in static arrays set through SetMouseButtonState and SetTouchState.
 * Touches are gathered into touchesList either by AddTouch, which skips blocked indices, or by
 * ResetTouchesList, which copies all of Input's touches. touchCount and GetTouch read this
 * filtered list only while UICamera.mainCamera exists and read raw Input otherwise. Key and button
 * queries by string name are passed through with no blocking.
 */
using UnityEngine;

public class CustomInput
{
    /// <summary>
    /// Eight slots indexed by mouse button number. The GetMouseButton methods index it directly, so
    /// button 8 or above throws, while SetMouseButtonState ignores such indices.
    /// </summary>
    private static bool[] blockedMouseButtonStates;

    /// <summary>
    /// Ten slots indexed by the caller's touch index. Slot 0 also gates GetAxis and GetAxisRaw.
    /// </summary>
    private static bool[] blockedTouches;

    private static BetterList<UnityEngine.Touch> touchesList;

    public static bool IsAnyTouchBlocked
    {
        get;
        private set;
    }

    public static Vector3 mousePosition
    {
        get
        {
            return UnityEngine.Input.mousePosition;
        }
    }

    public static UnityEngine.Touch[] touches
    {
        get
        {
            return CustomInput.touchesList.ToArray();
        }
    }

    public static BetterList<UnityEngine.Touch> TouchesList
    {
        get
        {
            return CustomInput.touchesList;
        }
    }

    public static int touchCount
    {
        get
        {
            // With no UICamera.mainCamera the filtered list is bypassed, so blocked touches are
            // still counted.
            return (!(UICamera.mainCamera != null) ? UnityEngine.Input.touchCount : CustomInput.touchesList.size);
        }
    }

    static CustomInput()
    {
        CustomInput.blockedMouseButtonStates = new bool[8];
        CustomInput.blockedTouches = new bool[10];
        CustomInput.touchesList = new BetterList<UnityEngine.Touch>();
    }

    public static float GetAxis(string axisName)
    {
        // Axes read zero when touch slot 0 is blocked, whatever the mouse button states are.
        return (!CustomInput.blockedTouches[0] ? UnityEngine.Input.GetAxis(axisName) : 0f);
    }

    public static float GetAxisRaw(string axisName)
    {
        return (!CustomInput.blockedTouches[0] ? UnityEngine.Input.GetAxisRaw(axisName) : 0f);
    }

    public static bool GetButton(string buttonName)
    {
        return UnityEngine.Input.GetButton(buttonName);
    }

    public static bool GetButtonDown(string buttonName)
    {
        return UnityEngine.Input.GetButtonDown(buttonName);
    }

    public static bool GetButtonUp(string buttonName)
    {
        return UnityEngine.Input.GetButtonUp(buttonName);
    }

    public static bool GetKey(string name)
    {
        return UnityEngine.Input.GetKey(name);
    }

    public static bool GetKey(KeyCode key)
    {
        return (!CustomInput.IsKeyBlocked(key) ? UnityEngine.Input.GetKey(key) : false);
    }

    public static bool GetKeyDown(string name)
    {
        return UnityEngine.Input.GetKeyDown(name);
    }

    public static bool GetKeyDown(KeyCode key)
    {
        return (!CustomInput.IsKeyBlocked(key) ? UnityEngine.Input.GetKeyDown(key) : false);
    }

    public static bool GetKeyUp(string name)
    {
        return UnityEngine.Input.GetKeyUp(name);
    }

    public static bool GetKeyUp(KeyCode key)
    {
        return (!CustomInput.IsKeyBlocked(key) ? UnityEngine.Input.GetKeyUp(key) : false);
    }

    public static bool GetMouseButton(int button)
    {
        return (!CustomInput.blockedMouseButtonStates[button] ? UnityEngine.Input.GetMouseButton(button) : false);
    }

    public static bool GetMouseButtonDown(int button)
    {
        return (!CustomInput.blockedMouseButtonStates[button] ? UnityEngine.Input.GetMouseButtonDown(button) : false);
    }

    public static bool GetMouseButtonUp(int button)
    {
        return (!CustomInput.blockedMouseButtonStates[button] ? UnityEngine.Input.GetMouseButtonUp(button) : false);
    }

    public static UnityEngine.Touch GetTouch(int index)
    {
        return (!(UICamera.mainCamera != null) ? UnityEngine.Input.GetTouch(index) : CustomInput.touchesList[index]);
    }

    private static bool IsKeyBlocked(KeyCode key)
    {
        // Only Mouse0, Mouse1 and Mouse2 can be blocked, through slots 0 to 2. Every other key
        // code returns false.
        if ((key != KeyCode.Mouse0 || !CustomInput.blockedMouseButtonStates[0]) && (key != KeyCode.Mouse1 || !CustomInput.blockedMouseButtonStates[1]) && (key != KeyCode.Mouse2 || !CustomInput.blockedMouseButtonStates[2]))
        {
            return false;
        }
        return true;
    }

    public static void ResetInputAxes()
    {
        UnityEngine.Input.ResetInputAxes();
    }

    public static void ResetMouseButtonStates()
    {
        for (int i = 0; i < CustomInput.blockedMouseButtonStates.Length; i++)
        {
            CustomInput.blockedMouseButtonStates[i] = false;
        }
    }

    public static void SetMouseButtonState(int index, bool bBlock)
    {
        if (index < CustomInput.blockedMouseButtonStates.Length)
        {
            CustomInput.blockedMouseButtonStates[index] = bBlock;
        }
    }

    public static void ResetTouches()
    {
        // Clears the list and the any-blocked flag but leaves the blockedTouches entries as they
        // are, so those entries still filter later AddTouch calls.
        CustomInput.IsAnyTouchBlocked = false;
        CustomInput.touchesList.Clear();
    }

    public static void AddTouch(int index, UnityEngine.Touch touch)
    {
        // Indices of 10 or more are never blocked and are always added.
        if (index < CustomInput.blockedTouches.Length && CustomInput.blockedTouches[index])
        {
            return;
        }
        CustomInput.touchesList.Add(touch);
    }

    public static void SetTouchState(int index, bool bBlock)
    {
        if (index >= CustomInput.blockedTouches.Length)
        {
            return;
        }
        // Passing false never clears IsAnyTouchBlocked; only ResetTouches does that.
        if (bBlock)
        {
            CustomInput.IsAnyTouchBlocked = true;
        }
        CustomInput.blockedTouches[index] = bBlock;
    }

    public static void ResetTouchesList()
    {
        // The rebuild from raw Input is skipped when multi-touch is allowed or any touch was
        // blocked. In those cases the list keeps only what AddTouch put into it.
        if (!UICamera.IsMultiTouchAllowed && !CustomInput.IsAnyTouchBlocked)
        {
            CustomInput.touchesList.Clear();
            for (int i = 0; i < UnityEngine.Input.touchCount; i++)
            {
                UnityEngine.Touch touch = UnityEngine.Input.GetTouch(i);
                CustomInput.touchesList.Add(touch);
            }
        }
    }
}
