/*
 * Keeps only a window of tower floors active and collidable. Once the camera is positioned and the
 * tower initialized, it hides the floors beyond the window. Then, on each completed floor, it
 * hides the floor falling out above and enables the next one below. The start and finish floors
 * are hidden or shown as the window reaches them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TowerVisibilityCuller : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public int KeepCompletedFloorsActive = 1;
    public int ActiveFloors = 5;            //Floors active
    public int ActiveColliderFloors = 2;    //Floors with colliders
    private LevelManager LevelManager;
    private Tower Tower;

    // Start is called before the first frame update
    private void Start()
    {
        LevelManager = LevelManager.SceneInstance;
        Tower = Tower.SceneInstance;

        StartCoroutine(FirstSetup());
    }

    private IEnumerator FirstSetup()
    {
        while (!LevelManager.CameraPositioned)
            yield return null;

        while (!Tower.Initialized)
            yield return null;

        //Disable collisions and visibilities top to bottom
        int activeLimit = Tower.CurrentFloor + ActiveFloors - 1;
        // Example: with CurrentFloor 0, FloorCount 20 and the field defaults, colliders go off for
        // floors 2 to 19, floors 5 to 19 are deactivated, and the finish floor is hidden.
        for (int i = Tower.CurrentFloor + ActiveColliderFloors - 1 + 1; i < Tower.FloorCount; i++)
        {
            Tower.Floors[i].SetColliders(false);
        }
        for (int i = activeLimit + 1; i < Tower.FloorCount; i++)
        {
            Tower.Floors[i].gameObject.SetActive(false);
        }
        if (activeLimit < Tower.FloorCount)
        {
            Tower.FinishFloorObject.SetActive(false);
        }

        //Subscribe to floor completed
        Tower.OnFloorCompleted += TowerOnFloorCompleted;
    }

    private void TowerOnFloorCompleted(Floor self)
    {
        //Update visibility
        UpdateVisibility();
    }

    /// <summary>
    /// Each call moves each edge of the window by one floor. Example: with
    /// KeepCompletedFloorsActive 1 and CurrentFloor 3, floor 1 is hidden, floor 7 is shown, and
    /// floor 4 gets colliders.
    /// </summary>
    private void UpdateVisibility()
    {
        //Start floor
        int lastCompleted = Tower.CurrentFloor - KeepCompletedFloorsActive;
        if (lastCompleted >= 0 && Tower.StartFloorObject.activeSelf)
        {
            Tower.StartFloorObject.SetActive(false);
        }

        //Last completed floor
        if (lastCompleted > 0)
        {
            Tower.Floors[lastCompleted - 1].gameObject.SetActive(false);
        }

        //Default
        int lastActive = Tower.CurrentFloor + ActiveFloors - 1;
        //New activated floor
        if (lastActive < Tower.FloorCount)
        {
            Tower.Floors[lastActive].gameObject.SetActive(true);
        }
        //Last floor, activate the finish zone
        else
        {
            if(!Tower.FinishFloorObject.activeSelf)
            {
                Tower.FinishFloorObject.SetActive(true);
            }
        }

        //Colliders
        int lastActiveCollider = Tower.CurrentFloor + ActiveColliderFloors - 1;
        if (lastActiveCollider < Tower.FloorCount)
        {
            Tower.Floors[lastActiveCollider].SetColliders(true);
        }
    }

    private void SetColliders(Floor floor, bool state)
    {
        floor.SetColliders(state);
    }
}
