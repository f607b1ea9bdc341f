using UnityEngine;

/// <summary>
/// Copies the render texture into the fog every frame. TexturedFog only rebinds the material when
/// the reference changes.
/// </summary>
public class RenderTextureToTexturedFog : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public RenderTextureKeeper RenderTextureKeeper;
    public TexturedFog TexturedFog;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        TexturedFog.Texture = RenderTextureKeeper.Output;
    }
}
