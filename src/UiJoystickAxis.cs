/*
 * Shows a horizontal five-band guide (outer, active, dead, active, outer) while
 * Settings.TouchInputType is Joystick, and hides it otherwise. The bands are placed by anchors
 * computed from Pelrolor.Joystick's Anchor, ActiveZone and Deadzone. The layout is rebuilt in
 * Start and whenever Settings.JoystickAxisType differs from the cached value.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class UiJoystickAxis : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public GameObject AxisVisuals;
    public RectTransform LeftMaxZoneTransform;
    public RectTransform LeftActiveZoneTransform;
    public RectTransform DeadZoneTransform;
    public RectTransform RightActiveZoneTransform;
    public RectTransform RightMaxZoneTransform;

    /// <summary>
    /// The last seen axis type, compared each frame to detect a change.
    /// </summary>
    private Settings.JoystickAxisTypeEnum JoystickAxisType = Settings.JoystickAxisTypeEnum.Middle;

    private void Start()
    {
        JoystickAxisType = Settings.JoystickAxisType;
        UpdateVisuals();
    }

    private void Update()
    {
        if (Settings.TouchInputType == Settings.TouchInputTypeEnum.Joystick)
        {
            SetActive(AxisVisuals, true);

            // Changes are checked only in joystick mode. A change made in another mode is picked
            // up when joystick mode returns, because the cached value is still the old one.
            if (JoystickAxisType != Settings.JoystickAxisType)
            {
                UpdateVisuals();
                JoystickAxisType = Settings.JoystickAxisType;
            }
        }
        else
        {
            SetActive(AxisVisuals, false);
        }
    }

    private void UpdateVisuals()
    {
        // Bands are fractions of the parent's width. With Anchor 0.5, ActiveZone 0.6 and Deadzone
        // 0.2 they span 0–0.2, 0.2–0.4, 0.4–0.6, 0.6–0.8 and 0.8–1. Zero offsets make each rect
        // fill its anchors exactly.
        LeftMaxZoneTransform.anchorMin = new Vector2(0, 0);
        LeftMaxZoneTransform.anchorMax = new Vector2(Pelrolor.Joystick.Anchor - Pelrolor.Joystick.ActiveZone / 2, 1);
        LeftMaxZoneTransform.offsetMin = Vector2.zero;
        LeftMaxZoneTransform.offsetMax = Vector2.zero;

        LeftActiveZoneTransform.anchorMin = new Vector2(Pelrolor.Joystick.Anchor - Pelrolor.Joystick.ActiveZone / 2, 0);
        LeftActiveZoneTransform.anchorMax = new Vector2(Pelrolor.Joystick.Anchor - Pelrolor.Joystick.Deadzone / 2, 1);
        LeftActiveZoneTransform.offsetMin = Vector2.zero;
        LeftActiveZoneTransform.offsetMax = Vector2.zero;

        DeadZoneTransform.anchorMin = new Vector2(Pelrolor.Joystick.Anchor - Pelrolor.Joystick.Deadzone / 2, 0);
        DeadZoneTransform.anchorMax = new Vector2(Pelrolor.Joystick.Anchor + Pelrolor.Joystick.Deadzone / 2, 1);
        DeadZoneTransform.offsetMin = Vector2.zero;
        DeadZoneTransform.offsetMax = Vector2.zero;

        RightActiveZoneTransform.anchorMin = new Vector2(Pelrolor.Joystick.Anchor + Pelrolor.Joystick.Deadzone / 2, 0);
        RightActiveZoneTransform.anchorMax = new Vector2(Pelrolor.Joystick.Anchor + Pelrolor.Joystick.ActiveZone / 2, 1);
        RightActiveZoneTransform.offsetMin = Vector2.zero;
        RightActiveZoneTransform.offsetMax = Vector2.zero;

        RightMaxZoneTransform.anchorMin = new Vector2(Pelrolor.Joystick.Anchor + Pelrolor.Joystick.ActiveZone / 2, 0);
        RightMaxZoneTransform.anchorMax = new Vector2(1, 1);
        RightMaxZoneTransform.offsetMin = Vector2.zero;
        RightMaxZoneTransform.offsetMax = Vector2.zero;
    }

    private void SetActive(GameObject target, bool state)
    {
        // Skips a null target and skips SetActive when the object is already in the requested
        // state.
        if (target != null && target.activeSelf != state)
        {
            target.SetActive(state);
        }
    }
}
