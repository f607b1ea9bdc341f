/*
 * Each frame after setup, moves the textured fog's start depth and distance linearly between their
 * start and end values by the camera's depth percent.
 */
using UnityEngine;

public class FogCycle : DepthCycle
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public TexturedFog Fog;

    public float StartDepth;
    public float EndDepth;

    public float StartDistance;
    public float EndDistance;


    protected override void Update()
    {
        base.Update();

        if (SetupDone)
        {
            float currentDepth = Mathf.Lerp(StartDepth, EndDepth, CyclePercent);
            float currentDistance = Mathf.Lerp(StartDistance, EndDistance, CyclePercent);

            Fog.DepthStart = currentDepth;
            Fog.DepthDistance = currentDistance;
            
        }
    }
}
