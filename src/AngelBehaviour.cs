/*
 * Rotates a wing each frame by the ball's vertical velocity, blending from a rest rotation toward
 * a max-down or max-up reference rotation.
 */
using UnityEngine;

public class AngelBehaviour : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Ball Ball;
    public Transform WingTransform;
    public Transform NoSpeedWingTransform;
    public Transform MaxUpSpeedWingTransform;
    public Transform MaxDownSpeedWingTransform;

    void Start()
    {
    }

    void Update()
    {
        var verticalSpeed = Ball.Physics.Rigidbody.velocity.y;
        float percent = 0;
        var rotation = Quaternion.identity;
        if (verticalSpeed < 0)
        {
            // InverseLerp clamps to 0..1, so a fall at or beyond MaxDownSpeed holds the full
            // max-down pose, and half that speed gives 0.5.
            percent = Mathf.InverseLerp(-Ball.Physics.MaxDownSpeed, 0, verticalSpeed);
            rotation = Quaternion.Lerp(MaxDownSpeedWingTransform.rotation, NoSpeedWingTransform.rotation, percent);
        }
        else
        {
            percent = Mathf.InverseLerp(0, Ball.Physics.MaxUpSpeed, verticalSpeed);
            rotation = Quaternion.Lerp(NoSpeedWingTransform.rotation, MaxUpSpeedWingTransform.rotation, percent);
        }

        WingTransform.rotation = rotation;
    }
}
