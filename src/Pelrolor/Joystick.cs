/*
 * Maps the horizontal position of the first touch or of a held left mouse button to an axis value
 * in -1 to 1 around Anchor, with a dead zone. All zones are fractions of the screen width. With
 * the defaults, the dead half-width is 0.05 and the active half-width is 0.3. A touch at 0.7 gives
 * (0.2 − 0.05) / 0.25 = 0.6, 0.52 gives 0, and 0.9 clamps to 1.
 */
using UnityEngine;
using TMPro;

namespace Pelrolor
{
    public static class Joystick
    {
        public static float GetInput()
        {
            float input = 0;
            bool touched = (Input.touchCount > 0);
            bool mouseDown = Input.GetMouseButton(0);
            if (touched || mouseDown)
            {
                float touchPosition = 0;
                if (touched) touchPosition = Input.GetTouch(0).position.x;
                // When both are present, the mouse position overrides the touch.
                if (mouseDown) touchPosition = Input.mousePosition.x;
                float touchPosition01 = touchPosition / Screen.width;
                
                float halfDeadZone = Deadzone / 2;
                float halfZoneInput = ActiveZone / 2;
                float offset = touchPosition01 - Anchor;
                if (Mathf.Abs(offset) > halfDeadZone)
                {
                    input = Mathf.Clamp((offset - Mathf.Sign(offset) * halfDeadZone) / (halfZoneInput - halfDeadZone), -1, 1);
                }
            }
            return input;
        }

        public static float Deadzone = 0.1f;
        /// <summary>
        /// ActiveZone must exceed Deadzone, or the divisor above is zero or negative.
        /// </summary>
        public static float ActiveZone = 0.6f;
        public static float Anchor = 0.5f;
    }
}
