/*
 * Alternates the ball's active glow light between two colors, fading back and forth faster as the
 * ball moves faster. At speed 1 a fade lasts ColorChangeTime. The speed is interpolated between
 * the no-drop and max-drop values by the ball's speed relative to MaxDownSpeed.
 */
using UnityEngine;

public class PoliceBehaviour : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Ball Ball;
    public BallSpeedGlow SpeedGlow;

    public Color FirstColor = Color.blue;
    public Color SecondColor = Color.red;

    public float ColorChangeSpeedAtNoDropSpeed = 1f;
    public float ColorChangeSpeedAtMaxDropSpeed = 10f;

    public float ColorChangeTime = 2;
    private float CurrentColorChangeTime = 0;

    private bool ColorChangeDirection = true;

    void Start()
    {

    }

    void Update()
    {
        // Uses whichever of the glow's two lights is enabled, following BallSpeedGlow's HDR
        // switch.
        var light = SpeedGlow.Light.enabled ? SpeedGlow.Light : SpeedGlow.HdrLight;

        var speedPercent = Ball.Physics.Rigidbody.velocity.magnitude / Ball.Physics.MaxDownSpeed;
        var colorChangeSpeed = Mathf.Lerp(ColorChangeSpeedAtNoDropSpeed, ColorChangeSpeedAtMaxDropSpeed, speedPercent);

        CurrentColorChangeTime += Time.deltaTime * colorChangeSpeed;

        var changeColor = CurrentColorChangeTime > ColorChangeTime;

        // The frame that completes a fade still draws the full target color before the direction
        // flips and the timer restarts.
        CurrentColorChangeTime = Mathf.Min(CurrentColorChangeTime, ColorChangeTime);
        var fadePercent = CurrentColorChangeTime / ColorChangeTime;

        var fromColor = ColorChangeDirection ? FirstColor : SecondColor;
        var toColor = ColorChangeDirection ? SecondColor : FirstColor;

        if (changeColor)
        {
            ColorChangeDirection = !ColorChangeDirection;

            CurrentColorChangeTime = 0;
        }

        light.color = Color.Lerp(fromColor, toColor, fadePercent);
    }
}
