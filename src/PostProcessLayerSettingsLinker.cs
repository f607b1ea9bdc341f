/*
 * Keeps the post-process layer in line with the static settings every physics step. It uses FXAA
 * while Settings.Antialiasing is on and no antialiasing otherwise, and it disables the whole layer
 * only at Lowest quality.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[RequireComponent(typeof(PostProcessLayer))]
public class PostProcessLayerSettingsLinker : MonoBehaviour
{
    private PostProcessLayer PostProcess;

    void Start()
    {
        PostProcess = GetComponent<PostProcessLayer>();
    }

    void FixedUpdate()
    {
        // Each property is assigned only when it differs, so repeated steps leave the layer
        // untouched.
        if (Settings.Antialiasing && PostProcess.antialiasingMode != PostProcessLayer.Antialiasing.FastApproximateAntialiasing)
        {
            PostProcess.antialiasingMode = PostProcessLayer.Antialiasing.FastApproximateAntialiasing;
        }
        else if (!Settings.Antialiasing && PostProcess.antialiasingMode != PostProcessLayer.Antialiasing.None)
        {
            PostProcess.antialiasingMode = PostProcessLayer.Antialiasing.None;
        }

        if (Settings.Quality != Settings.QualityEnum.Lowest && !PostProcess.enabled)
        {
            PostProcess.enabled = true;
        }
        else if (Settings.Quality == Settings.QualityEnum.Lowest && PostProcess.enabled)
        {
            PostProcess.enabled = false;
        }
    }
}
