/*
 * Checks the quality setting each frame. It switches the textured fog, the fog cycle and the
 * render-texture-to-fog link off while quality is Lowest, and back on at any other quality. Each
 * component is written only when its enabled state differs from the target, so in steady state
 * nothing is assigned.
 */
using UnityEngine;

public class FogSettingsLinker : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public TexturedFog TexturedFog;
    public FogCycle FogCycle;
    public RenderTextureToTexturedFog RenderTextureLinker;

    void Start()
    {
    }

    void Update()
    {
        if (Settings.Quality == Settings.QualityEnum.Lowest)
        {
            if (TexturedFog.enabled)
            {
                TexturedFog.enabled = false;
            }
            if (FogCycle.enabled)
            {
                FogCycle.enabled = false;
            }
            if (RenderTextureLinker.enabled)
            {
                RenderTextureLinker.enabled = false;
            }
        }
        else
        {
            if (!TexturedFog.enabled)
            {
                TexturedFog.enabled = true;
            }
            if (!FogCycle.enabled)
            {
                FogCycle.enabled = true;
            }
            if (!RenderTextureLinker.enabled)
            {
                RenderTextureLinker.enabled = true;
            }
        }
    }
}
