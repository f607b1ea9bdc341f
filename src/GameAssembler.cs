/*
 * Boot sequence for the first scene: Start caps the screen resolution, loads the save, then loads
 * the persistent objects, persistent UI and lobby scenes additively, one after another. Once the
 * lobby is loaded, it becomes the active scene and this assembler scene is unloaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameAssembler : MonoBehaviour
{
    static Resolution ReferenceResolution = new Resolution { width = 720, height = 1280 };

    void Start()
    {
        StartCoroutine(Assemble());
    }

    IEnumerator Assemble()
    {
        UpdateResolution();

        GameManager.Load();

        yield return SceneManager.LoadSceneAsync(Globals.SceneNames.PersistentObjects, LoadSceneMode.Additive);
        yield return SceneManager.LoadSceneAsync(Globals.SceneNames.PersistentUi, LoadSceneMode.Additive);

        yield return SceneManager.LoadSceneAsync(Globals.SceneNames.Lobby, LoadSceneMode.Additive);

        SceneManager.SetActiveScene(SceneManager.GetSceneByName(Globals.SceneNames.Lobby));

        SceneManager.UnloadSceneAsync(Globals.SceneNames.GameAssembler);
    }

    void UpdateResolution()
    {
        // Screens with no more pixels than 720×1280 keep their native resolution.
        if (Screen.width * Screen.height <= ReferenceResolution.width * ReferenceResolution.height)
        {
            return;
        }

        float widthRate = (float)ReferenceResolution.width / Screen.width;
        float heightRate = (float)ReferenceResolution.height / Screen.height;

        // The smaller ratio keeps both dimensions within the reference at the screen's aspect
        // ratio: 1080×2400 gives 0.667 and 0.533, so about 576×1280; the int casts truncate.
        float resizingRate = widthRate <= heightRate ? widthRate : heightRate;

        int width = (int)(Screen.width * resizingRate);
        int height = (int)(Screen.height * resizingRate);

        Screen.SetResolution(width, height, true);

        // The frame rate target is set only on this path, after downscaling.
        Application.targetFrameRate = 60;
    }
}
