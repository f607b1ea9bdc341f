/*
 * Runs one level. Start waits for the tower generator, tower and ball generator, then opens the
 * curtains, spawns the ball and targets the camera. When spawning ends, ball death and tower
 * completion are hooked up and tower turning is allowed. Completion with a live ball raises
 * OnCompleted, which plays an effect and reloads, advancing the level when the curtains close.
 * Every reload waits out its delay and any open menu, closes the curtains, records play time,
 * requests an ad and reloads the scene. Play time since the last ad accumulates across pauses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class LevelManager : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public BallGenerator BallGenerator;
    public BallSpawner BallSpawner;

    public GameObject LevelCompleteEffectPrefab;

    [Header(EditorAttentionHeaders.ForWatchingPurposes)]
    public bool Initialized;
    public bool Started;
    public bool SpawningStarted;
    public bool CameraPositioned;

    public Vector3 PlayerSpawnPointInFloor = new Vector3(0f, 0.5f, -1.75f);
    public Ball Ball;

    public List<BallData> UnlockedBalls = new List<BallData>();
    public bool BallProgressChecked;

    /// <summary>
    /// Set by the first Reload call and not cleared in this class, so later Reload calls are
    /// ignored.
    /// </summary>
    bool Reloading;

    public static LevelManager SceneInstance { get; private set; }

    public event EventWithSelf<LevelManager> OnCompleted;

    void Awake()
    {
        // Published in Awake so other objects can find it from their Start; DepthCycle polls for
        // it.
        SceneInstance = this;
    }

    void Start()
    {
        OnCompleted += OnCompletedListener;

        CheckBallProgress();

        StartCoroutine(WaitForGameStart());
    }

    IEnumerator WaitForGameStart()
    {
        // Without a TowerGenerator in the scene, this coroutine ends at once and the level never
        // initializes or starts.
        if (TowerGenerator.SceneInstance != null)
        {
            while (TowerGenerator.SceneInstance.Generated == false || Tower.SceneInstance.Initialized == false)
            {
                yield return null;
            }

            while (BallGenerator.Initialized == false)
            {
                yield return null;
            }

            Initialized = true;

            TakePlayStartTime();

            UiCurtains.Instance.Open();

            StartLevel();
        }
    }

    void Update()
    {
        if (Initialized)
        {
            UpdateHotkeys();
        }

        // After the ball dies, a click or touch that did not start over UI restarts the level
        // after 0.1 s.
        if (Started && Ball.Live == false && Reloading == false)
        {
            if (Input.GetMouseButtonDown(0) && Pelrolor.UiEventSystem.TouchStartedOverUi() == false)
            {
                Reload(0.1f);
            }
        }
    }

    void UpdateHotkeys()
    {
        if (Input.GetButton("Cancel"))
        {
            UiLevel.SceneInstance.OpenMenu();
        }
    }

    void StartLevel()
    {
        Tower tower = Tower.SceneInstance;

        Transform groundFloorTransform = tower.Floors[0].transform;

        Vector3 playerSpawnPosition = groundFloorTransform.TransformPoint(groundFloorTransform.InverseTransformVector(PlayerSpawnPointInFloor));
        GameObject newBall = BallGenerator.Generate();

        newBall.transform.position = playerSpawnPosition;

        Ball = newBall.GetComponent<Ball>();

        GameObject followingCameraRoot = GameObject.FindGameObjectWithTag("FollowingCameraRoot");

        if (followingCameraRoot != null)
        {
            CameraFollow cameraFollow = followingCameraRoot.GetComponent<CameraFollow>();

            cameraFollow.SetupTarget(newBall.transform, CameraFollow.OffsetSetupEnum.Predefined);

            CameraPositioned = true;
        }

        // Subscribed before Spawn, so the event is caught even if Spawn raises it straight away;
        // the listener removes itself after one call.
        BallSpawner.OnBallSpawned += OnBallSpawnedListener;
        BallSpawner.Spawn(playerSpawnPosition, newBall);
        SpawningStarted = true;
    }

    void OnBallSpawnedListener(BallSpawner ballSpawner)
    {
        BallSpawner.OnBallSpawned -= OnBallSpawnedListener;

        Ball.OnDeath += BallOnDeathListener;
        Tower.SceneInstance.OnTowerCompleted += OnTowerCompletedListener;

        TrySetTowerTurning(true);

        Started = true;
    }

    void BallOnDeathListener(Ball ball)
    {
        Ball.OnDeath -= BallOnDeathListener;

        TrySetTowerTurning(false);
    }

    void OnTowerCompletedListener(Tower tower) 
    {
        StartCoroutine(CompletionCheck());
    }

    IEnumerator CompletionCheck()
    {
        // A one-frame wait lets a death in the same frame as completion register before Live is
        // checked.
        yield return null;

        if (Ball.Live)
        {
            OnCompleted?.Invoke(this);
        }
    }

    void OnCompletedListener(LevelManager self)
    {
        // Subscribed before Reload later subscribes ReloadOnCurtainsClose, and delegates run in
        // subscription order, so the level is advanced and saved before the scene reload starts.
        UiCurtains.Instance.OnClose += AdvanceOnCurtainsClose;

        Transform finishFloor = Tower.SceneInstance.FinishFloorObject.transform;

        Instantiate(LevelCompleteEffectPrefab, finishFloor.position, finishFloor.rotation);

        Reload(2f);
    }

    void AdvanceOnCurtainsClose(UiCurtains self)
    {
        UiCurtains.Instance.OnClose -= AdvanceOnCurtainsClose;

        Advance();
    }

    void Reload()
    {
        Reload(0f);
    }
    void Reload(float delay)
    {
        // Only the first request counts: a tap-to-restart after completion cannot start a second
        // reload, and the first delay wins.
        if (Reloading)
        {
            return;
        }

        Reloading = true;

        StartCoroutine(ReloadCoroutine(delay));
    }


    IEnumerator ReloadCoroutine(float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        // The curtains are never closed for a reload while the menu is open.
        if (UiLevel.SceneInstance != null)
        {
            while (UiLevel.SceneInstance.MenuOpen)
            {
                yield return null;
            }
        }

        UiCurtains.Instance.OnClose += ReloadOnCurtainsClose;
        UiCurtains.Instance.Close();
    }

    void ReloadOnCurtainsClose(UiCurtains self)
    {
        UiCurtains.Instance.OnClose -= ReloadOnCurtainsClose;
        TakePlayTime();
        // This session's play time is added before the ad request and the scene reload.
        MonetizationManager.Instance.ShowAdAtReload(Globals.AdPlacementNames.Video);
        InternalReload();
    }

    void InternalReload()
    {
        SceneLoader.Instance.Reload();
    }

    public void TrySetTowerTurning(bool state)
    {
        Tower tower = Tower.SceneInstance;

        // Turning is enabled only for a live ball, while disabling is unconditional.
        if (state)
        {
            if (Ball.Live)
            {
                tower.TurningAllowed = true;
            }
        }
        else
        {
            tower.TurningAllowed = false;
        }
    }

    void Advance()
    {
        GameManager.Level++;
        GameManager.Save();
    }

    void CheckBallProgress()
    {
        StartCoroutine(CheckBallProgressCoroutine());
    }

    IEnumerator CheckBallProgressCoroutine()
    {
        while (BallsDataManager.Instance == null)
        {
            yield return null;
        }

        while (BallsDataManager.Instance.Initialized == false)
        {
            yield return null;
        }

        yield return null;
        UnlockedBalls = BallsDataManager.Instance.CheckProgress();

        BallProgressChecked = true;
    }

    /// <summary>
    /// Pausing adds the elapsed play time and saves; resuming restarts the clock, so paused time is
    /// not counted. A session paused 300 s after its start adds 300 seconds.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            TakePlayTime();
            GameManager.Save();
        }
        else
        {
            TakePlayStartTime();
        }
    }

    void OnApplicationQuit()
    {
        GameManager.Save();
    }

    /// <summary>
    /// Adds wall-clock seconds since LastPlayStartTime, which WaitForGameStart or a resume must
    /// have set.
    /// </summary>
    void TakePlayTime()
    {
        TimeSpan diff = DateTime.Now - GameManager.LastPlayStartTime;

        GameManager.TimePlayedSinceAd += diff.TotalSeconds;
    }

    void TakePlayStartTime()
    {
        GameManager.LastPlayStartTime = DateTime.Now;
    }
}
