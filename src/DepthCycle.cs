/*
 * Base for effects that change with how far the camera has descended the tower. Start launches a
 * coroutine that waits for LevelManager to report the camera positioned. It then fixes the top at
 * the start floor's height and the bottom below it, and only then sets SetupDone. Each Update
 * afterwards turns the camera's height into CyclePercent, which subclasses read after calling
 * base.Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DepthCycle : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Camera Camera;

    [Header(EditorAttentionHeaders.ForWatchingAndEditor)]
    [Range(0f, 1f)]
    public float CyclePercent;

    [Header(EditorAttentionHeaders.ForWatchingPurposes)]
    public bool SetupDone;
    public float TopPosition;
    public float BottomPosition;

    protected virtual void Start()
    {
        StartCoroutine(WaitAndSetupCycle());
    }

    protected virtual void Update()
    {
        if (SetupDone)
        {
            float camPositionY = Mathf.Clamp(Camera.transform.position.y, BottomPosition, TopPosition);

            // 0 at the top, 1 at the bottom: with TopPosition 0 and BottomPosition -22, a camera
            // at y = -11 gives -11 / -22 = 0.5; the clamp above keeps the result between 0 and 1.
            CyclePercent = (camPositionY - TopPosition) / (BottomPosition - TopPosition);
        }
    }

    protected IEnumerator WaitForPositionedCamera()
    {
        while (LevelManager.SceneInstance == null)
        {
            yield return null;
        }

        while(LevelManager.SceneInstance.CameraPositioned == false)
        {
            yield return null;
        }
    }

    protected IEnumerator WaitAndSetupCycle()
    {
        yield return StartCoroutine(WaitForPositionedCamera());

        // Falls back to a Camera on this same object when none was assigned.
        if (Camera == null)
        {
            Camera = GetComponent<Camera>();
        }

        Tower tower = Tower.SceneInstance;
        TowerGenerator generator = TowerGenerator.SceneInstance;

        TopPosition = tower.StartFloorObject.transform.position.y;
        // One floor height per possible floor plus one more: MaxFloorCount 10 and FloorHeight 2
        // put the bottom 22 units below the top.
        BottomPosition = TopPosition - (generator.MaxFloorCount + 1) * generator.FloorHeight;

        SetupDone = true;
    }
}
