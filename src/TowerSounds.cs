/*
 * Plays a pitched sound for each completed floor that was not destroyed, and a completion sound a
 * set delay after the level completes, by subscribing to Tower and LevelManager events in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TowerSounds : MonoBehaviour
{
    public float PlatformCompletePitchHighener = 0.5f;
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public AudioSource PlatformCompletedSound;
    public float CompletedSoundDelay = 0.5f;
    public AudioSource CompleteSound;

    // Start is called before the first frame update
    private void Start()
    {
        Tower.SceneInstance.OnFloorCompleted += OnFloorCompletedListener;
        LevelManager.SceneInstance.OnCompleted += OnLevelCompletedListener;

        StartCoroutine(WaitAndSetup());
    }

    protected IEnumerator WaitForGameStart()
    {
        //Wait until the ball is ready
        while(LevelManager.SceneInstance == null)
        {
            yield return null;
        }

        while (!LevelManager.SceneInstance.Started)
        {
            yield return null;
        }
    }

    protected IEnumerator WaitAndSetup()
    {
        //Wait for the game to start
        yield return StartCoroutine(WaitForGameStart());
    }

    private void Update()
    {
        
    }

    private void OnFloorCompletedListener(Floor floor)
    {
        if(!floor.Destroyed)
        {
            BallFloorBreakerSkill skill = LevelManager.SceneInstance.Ball.FloorBreakerSkill;
            // The pitch rises with the floors dropped, capped at BreakFloorAt: with FloorsDropped
            // 2, BreakFloorAt 3 and a step of 0.5, the pitch is 1 + 2 * 0.5 = 2.
            float pitchMultiply = skill.FloorsDropped < skill.BreakFloorAt ? skill.FloorsDropped : skill.BreakFloorAt;
            PlatformCompletedSound.pitch = 1 + pitchMultiply * PlatformCompletePitchHighener;
            PlatformCompletedSound.Play();
        }
    }

    private void OnLevelCompletedListener(LevelManager self)
    {
        StartCoroutine(CompleteSoundDelayer());
    }

    private IEnumerator CompleteSoundDelayer()
    {
        // Counts the delay down by each frame's deltaTime, so the sound plays on the first frame
        // after CompletedSoundDelay seconds have passed.
        float currentDelay = CompletedSoundDelay;

        while(currentDelay > 0)
        {
            currentDelay -= Time.deltaTime;

            yield return null;
        }

        CompleteSound.Play();
    }
}
