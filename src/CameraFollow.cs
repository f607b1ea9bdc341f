/*
 * Keeps a camera following a target at an offset. It snaps down only when the camera sits more
 * than MaxHeightDifference above the target, and it settles above the tower's finish platform near
 * the end. WaitAndSetup waits for the level to start and caches the finish platform before Update
 * does anything. SetupTarget sets the offset and places the camera at once; the Difference option
 * keeps the camera where it is by deriving the offset from the current positions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    [Header(EditorAttentionHeaders.ForWatchingAndEditor)]
    public Transform Target;
    public Vector3 Offset;

    public float MaxHeightDifference;

    public float OffsetFromFinish = 3;

    [Header(EditorAttentionHeaders.ForWatchingPurposes)]
    public Transform FloorTarget;
    public Transform FinishPlatform;

    public bool Initialized;

    void Start()
    {
        StartCoroutine(WaitAndSetup());
    }

    protected IEnumerator WaitForGameStart()
    {
        while (LevelManager.SceneInstance == null)
        {
            yield return null;
        }

        while (LevelManager.SceneInstance.Started == false)
        {
            yield return null;
        }
    }

    protected IEnumerator WaitAndSetup()
    {
        yield return StartCoroutine(WaitForGameStart());

        var tower = Tower.SceneInstance;
        FinishPlatform = tower.FinishFloorObject.transform;

        Initialized = true;
    }

    void Update()
    {
        if (Initialized == false)
        {
            return;
        }

        if (Target != null)
        {
            var tower = Tower.SceneInstance;

            FloorTarget = null;
            // FloorTarget tracks the current floor only while one remains and is null after the
            // last floor; nothing here uses it for positioning.
            if (tower.CurrentFloor < tower.FloorCount)
            {
                FloorTarget = tower.Floors[tower.CurrentFloor].transform;
            }

            // Once the follow position comes within OffsetFromFinish of the finish, the height is
            // pinned to OffsetFromFinish above the platform and the camera only ever moves down.
            if (Mathf.Abs(Vector3.Dot(Target.position + Offset - FinishPlatform.position, Vector3.up)) < OffsetFromFinish)
            {
                Vector3 offset = Target.position - FinishPlatform.position + Offset;
                float height = Vector3.Dot(offset, Vector3.up);
                offset.y += OffsetFromFinish - height;
                Vector3 newPosition = FinishPlatform.position + offset;
                if (newPosition.y < transform.position.y)
                {
                    transform.position = newPosition;
                }
            }
            else if (Vector3.Dot(transform.position - Target.transform.position, Vector3.down) < -MaxHeightDifference)
            {
                transform.position = Target.position + Offset;
            }
        }
    }

    public void SetupTarget(Transform target, OffsetSetupEnum offsetType = OffsetSetupEnum.Predefined)
    {
        switch (offsetType)
        {
            case OffsetSetupEnum.Predefined:
                SetupTarget(target, Offset);
                break;

            case OffsetSetupEnum.Difference:
                SetupTarget(target, transform.position - target.position);
                break;
        }
    }

    public void SetupTarget(Transform target, Vector3 offset)
    {
        Offset = offset;

        Target = target;
        transform.position = Target.position + Offset;
    }

    private float GetHeightDifference(Vector3 otherPosition)
    {
        return Vector3.Dot(transform.position - otherPosition, Vector3.down);
    }

    public enum OffsetSetupEnum
    {
        Predefined = 0,
        Difference = 1
    }
}
