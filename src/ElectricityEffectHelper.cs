/*
 * Makes the particle system emit from the given mesh renderer; the shape module is a handle, so
 * setting its field changes the system directly.
 */
using UnityEngine;

public class ElectricityEffectHelper : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public ParticleSystem ParticleSystem;


    void Start()
    {
    }

    public void SetMeshRenderer(MeshRenderer renderer)
    {
        ParticleSystem.ShapeModule shapeModule = ParticleSystem.shape;

        shapeModule.meshRenderer = renderer;
    }
}
