/*
 * Scales ember emission with depth: after base setup, the rate over time follows CyclePercent from
 * StartEmissionRate to EndEmissionRate, and the rate over distance is derived from it.
 */
using UnityEngine;

public class EmberParticleCycle : DepthCycle
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public ParticleSystem ParticleSystem;
    public float StartEmissionRate;
    public float EndEmissionRate;
    public float DistanceEmissionDivider = 10f;

    protected override void Update()
    {
        base.Update();

        if (SetupDone)
        {
            float currentEmissionRate = Mathf.Lerp(StartEmissionRate, EndEmissionRate, CyclePercent);
            ParticleSystem.EmissionModule emissionModule = ParticleSystem.emission;

            emissionModule.rateOverTime = currentEmissionRate;

            // Clamped to at least 1, so the distance rate never exceeds the time rate; a rate of
            // 20 with a divider of 10 gives 2 particles per unit moved.
            DistanceEmissionDivider = Mathf.Max(DistanceEmissionDivider, 1f);

            emissionModule.rateOverDistance = currentEmissionRate / DistanceEmissionDivider;
        }
    }
}
