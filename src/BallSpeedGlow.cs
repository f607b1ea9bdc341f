/*
 * Makes the ball's emission, trail particles, spiral particles and point lights glow brighter as
 * the ball moves faster. Setup runs one frame after Start unless Initialized is already set by
 * then. It captures the emission color, effect materials and original light values, and subscribes
 * to ground touches. Each Update turns speed into a Percent that rises with speed but otherwise
 * decays. It then scales OriginalColor by an intensity from that Percent and pushes the results to
 * materials, particle start colors and the light that matches the HDR setting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BallSpeedGlow : MonoBehaviour
{
    public Ball Ball;
    public BallPhysics BallPhysics;

    public MeshRenderer BallRenderer;
    public Light Light;
    public Light HdrLight;

    public Material ImpulseMaterial;
    public string ImpulseMaterialColorProperty;

    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public float StartGlowAtSpeed = 4;
    public float MaxGlowAtSpeed = 12;

    public float MaxIntensity = 2;
    public float MaxIntensityNoHdr = 1;
    public float MinIntensity = 0.5f;
    public float EffectMinIntensity = 1.25f;
    public float GlowCeaseSpeed = 0.5f;

    public bool ControlLightColor = true;
    public float MinLightRangePercent = 0.25f;

    public List<ParticleSystem> SpiralEffect = new List<ParticleSystem>();

    [Header(EditorAttentionHeaders.OptionallyEditorFilledValues)]
    public ParticleSystem LightWindEffect;
    public ParticleSystem HeavyWindEffect;

    [Header(EditorAttentionHeaders.ForWatchingPurposes)]
    public Material BallMaterial;
    public Material WindMaterial;
    public Material SpiralMaterial;

    public float Intensity = 1;

    public bool Initialized;

    public Color Color;
    public Color EffectColor;
    public Color MaxColor;
    private float Percent;

    public Color OriginalColor;
    private float PreviousSpeed;

    private float OriginalLightRange;
    private float OriginalLightIntensity;
    private float OriginalHdrLightRange;
    private float OriginalHdrLightIntensity;

    int EmissionColorId;
    int ImpulseColorId;

    void Start()
    {
        EmissionColorId = Shader.PropertyToID("_EmissionColor");
        ImpulseColorId = Shader.PropertyToID(ImpulseMaterialColorProperty);

        StartCoroutine( WaitAndSetup() );
    }

    protected IEnumerator WaitAndSetup()
    {
        // Waits one frame before capturing values; if SetUp(color, intensity) runs in the
        // meantime, it marks the component initialized and the capture below is skipped.
        yield return null;

        if (Initialized == false)
        {
            SetUp();
        }
    }

    private void SetUp()
    {
        BallMaterial = BallRenderer.sharedMaterial;
        // Alpha is forced to 1 because every color derived below copies OriginalColor.a.
        OriginalColor = BallMaterial.GetColor(EmissionColorId);
        OriginalColor.a = 1;

        WindMaterial = GetMaterial(LightWindEffect);
        if (SpiralEffect.Count > 0)
        {
            // Only the first spiral system's shared material is captured; every spiral system
            // still gets its start color in Update.
            SpiralMaterial = GetMaterial(SpiralEffect[0]);
        }

        // The listener copies the current EffectColor into ImpulseMaterial whenever the ball
        // starts touching ground.
        BallPhysics.OnStartingTouchingGround += OnStartingTouchingGroundListener;

        if (Light != null)
        {
            OriginalLightRange = Light.range;
            OriginalLightIntensity = Light.intensity;
        }

        if (HdrLight != null)
        {
            OriginalHdrLightRange = HdrLight.range;
            OriginalHdrLightIntensity = HdrLight.intensity;
        }

        Initialized = true;
    }

    public void SetUp(Color color, float intensity)
    {
        OriginalColor = color;
        MaxIntensity = intensity;

        Initialized = true;
    }

    void Update()
    {
        if (Initialized == false)
        {
            return;
        }

        float speed = BallPhysics.Rigidbody.velocity.magnitude;

        float endPercent = 0;
        bool cease = false;
        if (Ball.Live)
        {
            // The range check avoids dividing by zero or a negative span; otherwise endPercent
            // stays 0. With the defaults 4 and 12, speed 8 gives (8-4)/8 = 0.5 and speed 16 gives
            // 1.5, which is not clamped.
            if (MaxGlowAtSpeed > 0 && MaxGlowAtSpeed > StartGlowAtSpeed)
            {
                endPercent = Mathf.Max(0, speed - StartGlowAtSpeed) / (MaxGlowAtSpeed - StartGlowAtSpeed);
            }

            // Percent rises only while speed is not falling. A drop in speed, a lower target or a
            // ball that is not live all make it decay instead, so the glow fades gradually rather
            // than snapping down.
            if (speed >= PreviousSpeed)
            {
                if (endPercent >= Percent)
                {
                    Percent = endPercent;
                }
                else
                {
                    cease = true;
                }
            }
            else
            {
                cease = true;
            }
        }
        else
        {
            cease = true;
        }

        if (cease)
        {
            // With the default GlowCeaseSpeed of 0.5, a glow of 1 fades to 0 in two seconds and is
            // floored at 0.
            Percent -= GlowCeaseSpeed * Time.deltaTime;
            Percent = Mathf.Max(0, Percent);
        }

        PreviousSpeed = speed;

        float maxIntensity = Settings.Hdr ? MaxIntensity : MaxIntensityNoHdr;
        // Example with the defaults, HDR on and Percent 0.5: 0.5 + (2 - 0.5) * 0.5 = 1.25 times
        // OriginalColor.
        this.Intensity = MinIntensity + (maxIntensity - MinIntensity) * Percent;
        this.Color = this.OriginalColor * this.Intensity;
        this.Color.a = OriginalColor.a;
        // Trail effects never drop below EffectMinIntensity, so they stay visible at low glow;
        // spiral effects use the full MaxColor.
        this.EffectColor = OriginalColor * Mathf.Max(EffectMinIntensity, this.Intensity);
        this.EffectColor.a = OriginalColor.a;
        this.MaxColor = OriginalColor * maxIntensity;
        this.MaxColor.a = OriginalColor.a;
        if (BallMaterial != null)
        {
            BallMaterial.SetColor(EmissionColorId, Color);
        }

        if (WindMaterial != null)
        {
            WindMaterial.color = EffectColor;
        }

        if (SpiralMaterial != null)
        {
            SpiralMaterial.color = OriginalColor;
            SpiralMaterial.SetColor(EmissionColorId, MaxColor);
        }

        if (LightWindEffect != null)
        {
            SetParticleSystemStartColor(LightWindEffect, EffectColor);
        }

        if (HeavyWindEffect != null)
        {
            SetParticleSystemStartColor(HeavyWindEffect, EffectColor);
        }

        foreach (var particleSystem in SpiralEffect)
        {
            SetParticleSystemStartColor(particleSystem, MaxColor);
        }

        UpdateLight();
    }

    private void UpdateLight()
    {
        if (Light != null)
        {
            // Light is enabled without HDR and HdrLight with it, and only the enabled one is
            // updated.
            Light.enabled = !Settings.Hdr;
            if (Light.isActiveAndEnabled)
            {
                if (ControlLightColor)
                {
                    // RemoveHdrColor scales the glow color down so no channel exceeds 1, keeping
                    // its hue.
                    Light.color = RemoveHdrColor(Color);
                }

                // Range follows Percent but never falls below MinLightRangePercent of the original
                // range.
                float rangePercent = Mathf.Max(Percent, MinLightRangePercent);
                Light.range = OriginalLightRange * rangePercent;
            }
        }

        if (HdrLight != null)
        {
            HdrLight.enabled = Settings.Hdr;
            if (HdrLight.isActiveAndEnabled)
            {
                if (ControlLightColor)
                {
                    HdrLight.color = RemoveHdrColor(Color);
                }

                float rangePercent = Mathf.Max(Percent, MinLightRangePercent);
                HdrLight.range = OriginalHdrLightRange * rangePercent;
            }
        }
    }

    private void SetParticleSystemStartColor(ParticleSystem particleSystem, Color color)
    {
        ParticleSystem.MainModule main = particleSystem.main;
        // MinMaxGradient is a struct, so the edited gradient must be assigned back through the
        // module for the change to apply.
        ParticleSystem.MinMaxGradient gradient = main.startColor;
        Color gradientColor = color;
        gradientColor.a = gradient.color.a; // Keep the original alpha
        gradient.color = gradientColor;
        main.startColor = gradient;
    }

    private Material GetMaterial(ParticleSystem particleSystem)
    {
        if (particleSystem == null)
        {
            return null;
        }
        
        return particleSystem.GetComponent<ParticleSystemRenderer>().sharedMaterial;
    }

    private void OnStartingTouchingGroundListener(BallPhysics ball)
    {
        if (ImpulseMaterial != null)
        {
            ImpulseMaterial.SetColor(ImpulseColorId, EffectColor);
        }
    }

    private Color RemoveHdrColor(Color color)
    {
        // Example: (2, 1, 0.5) has a max component of 2 and becomes (1, 0.5, 0.25) with alpha
        // kept; colors already within 1 are returned unchanged.
        float maxColorComponent = color.maxColorComponent;
        if (maxColorComponent > 1)
        {
            float alpha = color.a;
            color /= maxColorComponent;
            color.a = alpha;
        }

        return color;
    }
}
