/*
 * Applies a depth-based fog post effect that also runs in the editor and scene view. Start makes
 * the camera produce a depth texture for the shader to read. Update pushes the colour and depth
 * range into the material every frame. OnRenderImage blits through that material, or copies the
 * image unchanged when no material is set.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
[ImageEffectAllowedInSceneView]
public class Fog : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Material Material;
    public Color Color = Color.white;
    public float DepthStart;
    public float DepthDistance;

    private void Start()
    {
        GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
    }

    private void Update()
    {
        Material.SetColor("_Color", Color);
        Material.SetFloat("_DepthStart", DepthStart);
        Material.SetFloat("_DepthDistance", DepthDistance);
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (Material != null)
        {
            Graphics.Blit(source, destination, Material);
        }
        else
        {
            Graphics.Blit(source, destination);
        }
    }
}
