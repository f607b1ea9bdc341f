/*
 * Writes the renderer's world transform into one material slot's noise matrix through a property
 * block. The shared material is left unchanged, and the value is set once in Start, so later
 * movement is not applied.
 */
using UnityEngine;

public class RendererNoiseMaterial : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Renderer Renderer;
    public int MaterialIndex;

    private void Start()
    {
        // Get existing block
        var propertyBlock = new MaterialPropertyBlock();
        // Reading the existing block first keeps any other per-renderer overrides on that slot
        // when the block is written back.
        Renderer.GetPropertyBlock(propertyBlock, MaterialIndex);

        // Set value
        NoiseMaterialHelper.SetNoiseMatrix(propertyBlock, Renderer.transform);

        // Set block back
        Renderer.SetPropertyBlock(propertyBlock, MaterialIndex);
    }
}
