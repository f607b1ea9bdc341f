using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// The texture is sized once in Start. Changes to the screen size after that do not resize it.
/// </summary>
[RequireComponent(typeof(Camera))]
public class RenderTextureKeeper : MonoBehaviour
{
    public int SizeDivider = 1;
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public bool RenderToTexture;

    [Header(EditorAttentionHeaders.ForWatchingPurposes)]
    public RenderTexture Output;

    private Camera Camera;

    private void Start()
    {
        // Get camera
        Camera = GetComponent<Camera>();

        // Create texture object to output renders to
        var width = Screen.width;
        var height = Screen.height;

        // Size to divider
        if (SizeDivider > 1)
        {
            width /= SizeDivider;
            height /= SizeDivider;
        }

        // Create output
        Output = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32);
        Output.Create();
    }

    /// <summary>
    /// The target must be switched before each render. Null sends the camera output to the screen.
    /// </summary>
    private void OnPreRender()
    {
        Camera.targetTexture = RenderToTexture ? Output : null;
    }

    private void OnPostRender()
    {
        if (RenderToTexture)
        {
            // This puts the render texture back to the screen for the user to see it.
            Graphics.Blit(Output, null);
        }
    }

    private void OnDestroy()
    {
        // Release frees the GPU memory; Destroy removes the RenderTexture object itself.
        if (Output != null)
        {
            // Destroy render texture
            Output.Release();
            Destroy(Output);
        }
    }
}
