/*
 * Rotates and dims a light with depth: after setup, its Y angle, intensity and shadow strength
 * each follow CyclePercent between their start and end values.
 */
using UnityEngine;

public class LightCycle : DepthCycle
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Light Light;

    public float StartAngle;
    public float EndAngle;

    public float StartIntensity;
    public float EndIntensity;

    public float StartShadowStrength;
    public float EndShadowStrength;

    protected override void Update()
    {
        base.Update();

        if (SetupDone)
        {
            float currentAngle = Mathf.Lerp(StartAngle, EndAngle, CyclePercent);
            float currentIntensity = Mathf.Lerp(StartIntensity, EndIntensity, CyclePercent);
            float currentShadowStrength = Mathf.Lerp(StartShadowStrength, EndShadowStrength, CyclePercent);

            // Only Y is replaced; X and Z are kept from the current rotation. With StartAngle 0
            // and EndAngle 90, halfway down gives Y = 45.
            Vector3 angle = transform.localRotation.eulerAngles;
            angle.y = currentAngle;
            transform.localRotation = Quaternion.Euler(angle);

            Light.intensity = currentIntensity;
            Light.shadowStrength = currentShadowStrength;
        }
    }
}
