/*
 * Moves the lift up and down between the Top and Bottom markers through Rigidbody.MovePosition.
 * Each physics step it reverses once it has passed either marker in world height.
 */
using UnityEngine;

public class Lift : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Transform Top;
    public Transform Bottom;
    public DirectionEnum Direction;

    [Header(EditorAttentionHeaders.ForWatchingAndEditor)]
    public float Speed = 1f;
    public bool Moving = true;

    private Rigidbody RigidBody;

    public enum DirectionEnum
    {
        Up, Down
    }

    void Start()
    {
        RigidBody = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        if (Moving)
        {
            // Reversal happens only after a marker has been passed, so the lift can overshoot it
            // by up to one step.
            if (Direction == DirectionEnum.Up && transform.position.y > Top.position.y)
            {
                Direction = DirectionEnum.Down;
            }
            else if (Direction == DirectionEnum.Down && transform.position.y < Bottom.position.y )
            {
                Direction = DirectionEnum.Up;
            }

            Vector3 liftLocalPosition = transform.localPosition;
            int directionMult = 0;
            if (Direction == DirectionEnum.Up)
            {
                directionMult = 1;
            }
            else if (Direction == DirectionEnum.Down)
            {
                directionMult = -1;
            }
            // Each step moves Speed times the physics step; for example, Speed 1 with a 0.02 s
            // step moves 0.02 units.
            liftLocalPosition.y += Speed * directionMult * Time.fixedDeltaTime;

            // The move is computed in local space and converted to world space for MovePosition.
            // Without a parent, local and world space coincide.
            Vector3 LiftPosition = transform.parent != null ? transform.parent.TransformPoint(liftLocalPosition) : liftLocalPosition;
            RigidBody.MovePosition(LiftPosition);
        }
    }
}
