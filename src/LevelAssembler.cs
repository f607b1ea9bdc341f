/*
 * Makes a scene playable when it is opened on its own in the editor. It loads the persistent
 * object and UI scenes additively if they are missing. It then marks the scene Assembled so that
 * waiting code, such as LobbyController, can proceed. In a build, Assembled is set at once and
 * nothing is loaded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelAssembler : MonoBehaviour
{
    public static LevelAssembler SceneInstance { get; private set; }

    [Header(EditorAttentionHeaders.ForWatchingPurposes)]
    public bool Assembled;

    private void Awake()
    {
        // Set in Awake so that other components can read SceneInstance from their Start.
        SceneInstance = this;
    }

    private void Start()
    {
        if (Application.isEditor)
        {
            StartCoroutine(Assemble());
        }
        else
        {
            Assembled = true;
        }
    }

    private IEnumerator Assemble()
    {
        // Load save
        if (!GameManager.SaveLoaded)
        {
            GameManager.Load();
        }

        // Get active scene
        var scene = SceneManager.GetActiveScene().name;

        // Load persistent asynchronously
        if (!SceneManager.GetSceneByName(Globals.SceneNames.PersistentObjects).isLoaded)
        {
            yield return SceneManager.LoadSceneAsync(Globals.SceneNames.PersistentObjects, LoadSceneMode.Additive);
        }

        // Load persistent asynchronously
        if (!SceneManager.GetSceneByName(Globals.SceneNames.PersistentUi).isLoaded)
        {
            yield return SceneManager.LoadSceneAsync(Globals.SceneNames.PersistentUi, LoadSceneMode.Additive);
        }

        // Set active scene
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(scene));

        // Done
        Assembled = true;
    }
}
