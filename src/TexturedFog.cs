/*
 * Applies a textured, depth-based fog post effect. Start turns on depth output for a separate
 * camera and caches the shader property ids. Update sends the depth range every frame, and the
 * texture only when its reference changes. OnRenderImage blits through the material, or copies the
 * image unchanged without one.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class TexturedFog : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Camera DepthTextureCamera;
    public Material Material;
    public Texture Texture;
    public float DepthStart;
    public float DepthDistance;

    /// <summary>
    /// Last texture sent to the material; it starts null, so the first non-null Texture is pushed
    /// on the first Update.
    /// </summary>
    private Texture _Texture;
    private int TextureId;
    private int DepthStartId;
    private int DepthDistanceId;

    private void Start()
    {
        // Depth is enabled on DepthTextureCamera rather than on this camera, which only runs the
        // blit.
        DepthTextureCamera.depthTextureMode = DepthTextureMode.Depth;
        TextureId = Shader.PropertyToID("_FogTexture");
        DepthStartId = Shader.PropertyToID("_DepthStart");
        DepthDistanceId = Shader.PropertyToID("_DepthDistance");
    }

    private void Update()
    {
        if (Texture != _Texture)
        {
            _Texture = Texture;
            Material.SetTexture(TextureId, Texture);
        }

        Material.SetFloat(DepthStartId, DepthStart);
        Material.SetFloat(DepthDistanceId, DepthDistance);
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
