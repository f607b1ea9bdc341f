/*
 * Follows the quality setting each frame. At Lowest it shuts the render texture keeper down over
 * two frames: first it stops RenderToTexture, then it disables the component. At any other quality
 * it re-enables both and resets the step counter.
 */
using UnityEngine;

public class FogRenderTextureSettingsLinker : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public RenderTextureKeeper RenderTextureKeeper;

    private int OffSwitchStep = 0;

    void Start()
    {
    }

    void Update()
    {
        if (Settings.Quality == Settings.QualityEnum.Lowest)
        {
            if (RenderTextureKeeper.enabled)
            {
                if (OffSwitchStep == 0)
                {
                    RenderTextureKeeper.RenderToTexture = false;
                }
                else if (OffSwitchStep == 1)
                {
                    RenderTextureKeeper.enabled = false;
                }
                // The counter stops at 2, because the component is disabled by then and this
                // branch no longer runs.
                OffSwitchStep++;
            }
        }
        else
        {
            if (!RenderTextureKeeper.enabled)
            {
                RenderTextureKeeper.enabled = true;
                RenderTextureKeeper.RenderToTexture = true;
                OffSwitchStep = 0;
            }
        }
    }
}
