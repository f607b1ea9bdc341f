using System.Collections;
using Pelrolor;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Plays the level number as a fixed sequence: front enter, front exit, then the same text pushed
/// behind the scene, then background exit. Each step waits for its animation to fully finish before
/// the next delay starts.
/// </summary>
public class LevelTextController : MonoBehaviour
{
    public float EnterAfterSeconds = 1;
    public float ExitAfterSeconds = 1;
    public int BackgroundDistance = 50;
    public float EnterBackgroundAfterSeconds = 2;
    public float ExitBackgroundAfterSeconds = 5;

    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Canvas Canvas;
    public Animator Animator;
    public TextMeshProUGUI TextMeshProText;

    /// <summary>
    /// Both waits must come first, because GameManager.Level and the spawning flag are read through
    /// LevelManager.SceneInstance, which does not exist until its scene has loaded.
    /// </summary>
    private IEnumerator Start()
    {
        // Wait for instance
        yield return StartCoroutine(WaitLevelManager());

        // Wait for spawning start
        yield return StartCoroutine(WaitSpawningStart());

        // Show level text
        TextMeshProText.text = GameManager.Level.ToString();

        // Small delay
        yield return new WaitForSeconds(EnterAfterSeconds);

        // Perform enter
        yield return StartCoroutine(EnterCoroutine());

        // Small delay
        yield return new WaitForSeconds(ExitAfterSeconds);

        // Perform exit
        yield return StartCoroutine(ExitCoroutine());

        // Small delay
        yield return new WaitForSeconds(EnterBackgroundAfterSeconds);

        // Perform background enter
        yield return StartCoroutine(BackgroundEnterCoroutine());

        // Small delay
        yield return new WaitForSeconds(ExitBackgroundAfterSeconds);

        // Perform background exit
        yield return StartCoroutine(BackgroundExitCoroutine());
    }

    private IEnumerator WaitLevelManager()
    {
        while (LevelManager.SceneInstance == null)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Assumes WaitLevelManager has already run, since SceneInstance is dereferenced without a null
    /// check.
    /// </summary>
    private IEnumerator WaitSpawningStart()
    {
        while (!LevelManager.SceneInstance.SpawningStarted)
        {
            yield return null;
        }
    }

    /// <summary>
    /// The trigger only takes effect on a later Animator update, so the first loop waits for the
    /// state to begin. Without it the second loop would see "not playing" at once and return early.
    /// </summary>
    private IEnumerator EnterCoroutine()
    {
        // Set enter trigger
        Animator.SetTrigger("FrontEnter");

        // Wait for animation to start
        while (!Animator.IsPlaying("FrontEnter"))
        {
            yield return null;
        }

        // Wait for the animation to end
        while (Animator.IsPlaying("FrontEnter"))
        {
            yield return null;
        }
    }

    private IEnumerator ExitCoroutine()
    {
        // Set exit trigger
        Animator.SetTrigger("FrontExit");

        // Wait for animation to start
        while (!Animator.IsPlaying("FrontExit"))
        {
            yield return null;
        }

        // Wait for the animation to end
        while (Animator.IsPlaying("FrontExit"))
        {
            yield return null;
        }
    }

    /// <summary>
    /// The plane distance is set before the trigger so the background animation plays at the new
    /// depth from its first frame.
    /// </summary>
    private IEnumerator BackgroundEnterCoroutine()
    {
        // Push canvas behind
        Canvas.planeDistance = BackgroundDistance;

        // Set background enter trigger
        Animator.SetTrigger("BackgroundEnter");

        // Wait for animation to start
        while (!Animator.IsPlaying("BackgroundEnter"))
        {
            yield return null;
        }

        // Wait for the animation to end
        while (Animator.IsPlaying("BackgroundEnter"))
        {
            yield return null;
        }
    }

    private IEnumerator BackgroundExitCoroutine()
    {
        // Set background exit trigger
        Animator.SetTrigger("BackgroundExit");

        // Wait for animation to start
        while (!Animator.IsPlaying("BackgroundExit"))
        {
            yield return null;
        }

        // Wait for the animation to end
        while (Animator.IsPlaying("BackgroundExit"))
        {
            yield return null;
        }

        // Deactivate instead of destroying the game object
        gameObject.SetActive(false);
    }
}
