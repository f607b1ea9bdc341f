using UnityEngine;

/// <summary>
/// Writes a transform's local-to-world matrix into _NoiseMatrix, so the noise shader can sample in
/// that object's space.
/// </summary>
public class NoiseMaterialHelper : MonoBehaviour
{
    private static string MatrixKey = "_NoiseMatrix";

    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Material Material;

    private void Start()
    {
        
    }

    /// <summary>
    /// Helper for setting noise matrix in other code.
    /// </summary>
    public void SetNoiseMatrix(Transform transform)
    {
        SetNoiseMatrix(Material, transform);
    }

    /// <summary>
    /// Helpers for setting noise matrix in other code.
    /// </summary>
    public static void SetNoiseMatrix(Material material, Transform transform)
    {
        material.SetMatrix(MatrixKey, transform.localToWorldMatrix);
    }

    /// <summary>
    /// A property block sets the matrix per renderer, without changing the shared material.
    /// </summary>
    public static void SetNoiseMatrix(MaterialPropertyBlock propertyBlock, Transform transform)
    {
        propertyBlock.SetMatrix(MatrixKey, transform.localToWorldMatrix);
    }
}
