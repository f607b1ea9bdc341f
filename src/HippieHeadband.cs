/*
 * Moves and turns a headband on the ball by fall speed and tower turn speed, easing toward the
 * target pose each frame. While falling it rises by up to OffsetAtMaxSpeed, and it tilts by up to
 * OffsetAngleAtMaxTurnSpeed, scaled by both the turn fraction and the fall fraction.
 */
using UnityEngine;

public class HippieHeadband : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Ball Ball;
    
    public float OffsetAtMaxSpeed = 0.1f;
    public float OffsetAngleAtMaxTurnSpeed = 30f;

    private Vector3 DefaultPosition;
    private Quaternion DefaultRotation;

    private float Offset;
    private float OffsetAngle;

    void Start()
    {
        DefaultPosition = transform.localPosition;
        DefaultRotation = transform.localRotation;
    }

    void Update()
    {
        BallPhysics ballPhysics = Ball.Physics;
        Tower tower = Tower.SceneInstance;

        Offset = 0;
        if (ballPhysics.Rigidbody.velocity.y < 0)
        {
            Offset = ballPhysics.CurrentVerticalSpeed / Ball.Physics.MaxDownSpeed * OffsetAtMaxSpeed;
        }

        var rotation = DefaultRotation;

        OffsetAngle = 0;
        if (tower != null)
        {
            OffsetAngle = -(tower.TurnSpeed / tower.MaxTurnSpeed) * OffsetAngleAtMaxTurnSpeed;
            // Because the angle is scaled by the fall fraction, a ball that is not falling gets no
            // tilt however fast the tower turns.
            OffsetAngle *= (Offset / OffsetAtMaxSpeed);
        }
        Quaternion additionalRotation = Quaternion.Euler(Vector3.up * OffsetAngle);
        rotation *= additionalRotation;

        // Lerping by 10 * deltaTime closes about a sixth of the remaining gap per frame at 60
        // frames per second.
        transform.localRotation = Quaternion.Lerp(transform.localRotation, rotation, 10 * Time.deltaTime);

        Vector3 position = DefaultPosition;
        position.y += Offset;

        position = Quaternion.Euler(Vector3.back * OffsetAngle) * position;

        transform.localPosition = Vector3.Lerp(transform.localPosition, position, 10 * Time.deltaTime);
    }
}
