/*
 * Spawns an impact impulse each time the ball starts touching the ground and feeds the live ones
 * to a material helper. If no ball is assigned, it polls for the Player-tagged object every fixed
 * step before subscribing to the ball's ground-touch event. Every frame, each impulse is updated,
 * those reporting Expanded are dropped, and the rest are passed to SetPoints.
 */
using Impulse;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ImpulseTester : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public ImpulseMaterialHelper ImpulseMaterialHelper;

    [Header(EditorAttentionHeaders.ForWatchingAndEditor)]
    public BallPhysics Ball;

    public List<Impulse.Impulse> Impulses = new List<Impulse.Impulse>();

    void Start()
    {
        if (Ball == null)
        {
            StartCoroutine(WaitAndRegisterToBall());
        }
        else
        {
            RegisterToBall();
        }
    }

    void Update()
    {
        if (Impulses.Count > 0)
        {
            Impulses.ForEach (x =>
            {
                x.Update();
            } );

            Impulses.RemoveAll(x => x.Expanded);
        }

        // Called even when the list is empty, so the helper also receives the cleared state.
        ImpulseMaterialHelper.SetPoints(Impulses);
    }

    IEnumerator WaitForBall()
    {
        GameObject go = null;
        while (go == null)
        {
            go = GameObject.FindGameObjectWithTag("Player");
            if (go == null)
            {
                yield return new WaitForFixedUpdate();
            }
        }

        Ball = go.GetComponent<BallPhysics>();
        
    }

    IEnumerator WaitAndRegisterToBall()
    {
        yield return StartCoroutine(WaitForBall());

        RegisterToBall();
    }

    void RegisterToBall()
    {
        Ball.OnStartingTouchingGround += OnStartingTouchingGroundListener;
    }

    void OnStartingTouchingGroundListener(BallPhysics ball)
    {
        ColliderChecker floorChecker = ball.FloorChecker;
        Impulse.Impulse impulse = new Impulse.Impulse();

        impulse.Transform = floorChecker.Colliders[0].transform;
        // FloorChecker.Center is local to the checker, so it is moved to world space and then into
        // the first touched collider's local space, keeping the point relative to that transform.
        impulse.Position = impulse.Transform.InverseTransformPoint(floorChecker.transform.TransformPoint(floorChecker.Center));

        Impulses.Add(impulse);
    }
}
