using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    /// <summary>
    /// This is the last instance to run Awake. OnUnload handlers may set Paused to hold the load.
    /// </summary>
    public static SceneLoader Instance;

    [Header(EditorAttentionHeaders.ForWatchingAndEditor)]
    public bool Paused;

    public event EventWithSelf<SceneLoader> OnUnload;
    public event EventWithSelf<SceneLoader> OnLoad;

    private void Awake()
    {
        Instance = this;
    }

    public void Reload()
    {
        Reload(0);
    }

    public void Reload(float delay)
    {
        StartCoroutine(ReloadCoroutine(delay));
    }

    /// <summary>
    /// The scene name is read after the first wait, so a scene change during a pause is followed.
    /// The name is kept so the scene can be found again after unloading.
    /// </summary>
    private IEnumerator ReloadCoroutine(float delay)
    {
        // If paused, wait for continue
        while (Paused)
        {
            yield return null;
        }

        // Get current scene
        var scene = SceneManager.GetActiveScene().name;

        // Delay before unload
        yield return new WaitForSeconds(delay);

        // Unload scene itself
        yield return SceneManager.UnloadSceneAsync(scene);

        // Start transition
        SceneTransitionCamera.SceneInstance.Active = true;
        OnUnload?.Invoke(this);

        // If pausable, do while and wait for continue again
        while (Paused)
        {
            yield return null;
        }

        // Reload scene
        yield return SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);

        // Set active
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(scene));

        // End transition
        SceneTransitionCamera.SceneInstance.Active = false;
        OnLoad?.Invoke(this);
    }

    public void Replace(string from, string to)
    {
        StartCoroutine(ReplaceCoroutine(from, to));
    }

    /// <summary>
    /// Same sequence as a reload, but the scene loaded is a different one. "to" becomes the active
    /// scene.
    /// </summary>
    public IEnumerator ReplaceCoroutine(string from, string to)
    {
        // If paused, wait for continue
        while (Paused)
        {
            yield return null;
        }

        // Unload scene itself
        yield return SceneManager.UnloadSceneAsync(from);

        // Start transition
        SceneTransitionCamera.SceneInstance.Active = true;
        OnUnload?.Invoke(this);

        // If pausable, do while and wait for continue again
        while (Paused)
        {
            yield return null;
        }

        // Load scene
        yield return SceneManager.LoadSceneAsync(to, LoadSceneMode.Additive);

        // Set active
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(to));

        // End transition
        if (SceneTransitionCamera.SceneInstance.Active)
        {
            SceneTransitionCamera.SceneInstance.Active = false;
        }
        OnLoad?.Invoke(this);

    }
}
