/*
 * Applies a randomly chosen palette at scene start and keeps a few effects tinted to the skybox.
 * Start waits for the resource manager and for SkyboxCycle to create its material. It then records
 * the editor-set material and vignette colours, recolours the tower materials and hands a
 * background set to SkyboxCycle before setting Initialized. From then on, Update reads the two
 * skybox colours that SkyboxCycle writes and derives the ember particle start colour and the
 * vignette colour from them. OnDestroy writes the recorded colours back onto the same materials
 * and profile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class Colorer : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public SkyboxCycle SkyboxCycle;
    public Material BallMaterial;
    public Material ImpulseMaterial;
    public ParticleSystem EmberParticles;
    public PostProcessProfile PostProcessingProfile;

    public List<Material> TowerMaterials = new List<Material>();

    [Header(EditorAttentionHeaders.ForWatchingAndEditor)]
    public float EmberBrightness = 0.5f; 
    public float VignetteStrength = 0.75f;
    /// <summary>
    /// Set only at the end of Start; Update and ResetEditorColors do nothing while it is false.
    /// </summary>
    public bool Initialized { get; private set; }
    public Color BallColor;
    public float BallMaxIntesity;

    ColorSetsData ColorSetsData;
    Material SkyboxMaterial;

    Color SkyBoxColor1;
    Color SkyBoxColor2;

    /// <summary>
    /// Filled in TowerMaterials order, so index i holds the colour material i had before
    /// recolouring.
    /// </summary>
    List<Color> EditorTowerColors = new List<Color>();

    BallColorer BallColorer;

    Color EditorImpulseColor;
    Color EditorVignetteColor;

    Vignette Vignette;

    int SkyboxMaterialColor1Id;
    int SkyboxMaterialColor2Id;
    
    IEnumerator Start()
    {
        // ColorSetsData comes from the resource manager, so no palette can be chosen before it
        // reports ready.
        while (!ResourceManager.Instance.Initialized)
        {
            yield return null;
        }

        this.ColorSetsData = ResourceManager.Instance.ColorSetsData;

        // Fetched before SetUpColors, because RecordEditorColors reads the vignette's current
        // colour.
        Vignette = PostProcessingProfile.GetSetting<Vignette>();

        // SkyboxCycle creates its Material instance in its own Start, so Material is read only
        // after it reports Initialized.
        yield return StartCoroutine(WaitForSkyBoxCycle());

        SkyboxMaterial = this.SkyboxCycle.Material;

        // Property IDs are cached once for the per-frame GetColor calls; SkyboxCycle writes the
        // same two properties.
        SkyboxMaterialColor1Id = Shader.PropertyToID("_Color1");
        SkyboxMaterialColor2Id = Shader.PropertyToID("_Color2");

        SetUpColors();
        
        Initialized = true;
    }

    IEnumerator WaitForSkyBoxCycle()
    {
        while (!this.SkyboxCycle.Initialized)
        {
            yield return null;
        }
    }

    IEnumerator SetupBall()
    {
        while (LevelManager.SceneInstance == null)
        {
            yield return null;
        }

        LevelManager manager = LevelManager.SceneInstance;


        while (manager.Ball == null)
        {
            yield return null;
        }

        BallColor = Color.white;
        BallMaxIntesity = 1f;

        BallColorer = manager.Ball.GetComponent<BallColorer>();

        if (BallColorer != null)
        {
            BallColorer.SetupColor(BallColor, BallMaxIntesity);
        }

        if (ImpulseMaterial != null)
        {
            ImpulseMaterial.color = BallColor;
        }

    }

    void SetUpColors()
    {
        // Recording must come first, because SetTowerColors overwrites the very colours being
        // saved.
        RecordEditorColors();
        SetTowerColors();

        SetSkyboxCycleColors();
    }

    void SetSkyboxCycleColors()
    {
        if (SkyboxCycle == null)
        {
            return;
        }

        // One background set feeds both skybox gradients: its primary pair becomes
        // StartColor/EndColor, which SkyboxCycle writes to _Color2, and its secondary pair goes to
        // _Color1.
        BackgroundColor randomBackgroundColor = ColorSetsData.BackgroundColors.GetRandom();

        this.SkyboxCycle.StartColor = randomBackgroundColor.PrimaryBackgroundColor.Start;
        this.SkyboxCycle.EndColor = randomBackgroundColor.PrimaryBackgroundColor.End;

        this.SkyboxCycle.SecondaryStartColor = randomBackgroundColor.SecondaryBackgroundColor.Start;
        this.SkyboxCycle.SecondaryEndColor = randomBackgroundColor.SecondaryBackgroundColor.End;

    }


    void SetTowerColors()
    {
        if (TowerMaterials.Count > 0)
        {
            List<Color> colors = ColorSetsData.TowerColors.GetShuffled();
            if (colors.Count > 0)
            {
                // Offset applied to i once the palette runs out. With 3 colours and 5 materials,
                // materials 0 to 2 take colours 0 to 2. At i = 3 the check 3 > 3 fails, difference
                // drops by 1 or 2, and material 3 takes colour 2 or 1. At i = 4 the check passes
                // if difference reached -2 (colour 2); otherwise it steps back again.
                int difference = 0;
                for (int i = 0; i < TowerMaterials.Count; i++)
                {
                    if (colors.Count > difference + i)
                    {
                        TowerMaterials[i].color = colors[i + difference];
                    }
                    else
                    {
                        // Random.Range with ints excludes the upper bound, so this steps back
                        // between 1 and Count-1 (1 for a palette of one colour), back inside the
                        // palette for this material.
                        difference -= UnityEngine.Random.Range(1, colors.Count);
                        TowerMaterials[i].color = colors[i + difference];
                    }
                }
            }
        }
    }

    void SetVignetteColor(Color color)
    {
        Vignette.color.value = color;
    }

    /// <summary>
    /// Called from SetUpColors before any colour is replaced; the captured values are what
    /// ResetEditorColors restores.
    /// </summary>
    void RecordEditorColors()
    {
        foreach (Material material in TowerMaterials)
        {
            EditorTowerColors.Add(material.color);
        }

        EditorImpulseColor = ImpulseMaterial.color;
        EditorVignetteColor = Vignette.color.value;
    }

    /// <summary>
    /// Does nothing before Start has recorded the editor colours; assumes TowerMaterials has not
    /// changed size since then.
    /// </summary>
    void ResetEditorColors()
    {
        if (!Initialized)
        {
            return;
        }

        for (int i = 0; i < TowerMaterials.Count; i++)
        {
            TowerMaterials[i].color = EditorTowerColors[i];
        }

        ImpulseMaterial.color = EditorImpulseColor;
        SetVignetteColor(EditorVignetteColor);
    }

    /// <summary>
    /// Puts the recorded tower, impulse and vignette colours back onto the material and profile
    /// assets when this object goes away.
    /// </summary>
    void OnDestroy()
    {
        ResetEditorColors();

    }

    void Update()
    {
        if (!Initialized)
        {
            return;
        }

        // Read back from the material that SkyboxCycle lerps, so the colours derived below follow
        // the camera's depth.
        SkyBoxColor1 = SkyboxMaterial.GetColor(SkyboxMaterialColor1Id);
        SkyBoxColor2 = SkyboxMaterial.GetColor(SkyboxMaterialColor2Id);

        UpdateEmber();
        UpdateVignette();
    }

    void UpdateEmber()
    {
        if (EmberParticles == null)
        {
            return;
        }

        // The ember tint blends both skybox colours, then ColorManipulator adjusts it by
        // EmberBrightness.
        Color color = ColorManipulator.MixColors(SkyBoxColor1, SkyBoxColor2);
        color = ColorManipulator.ChangeBrightness(color, EmberBrightness);

        UpdateStartColor(EmberParticles, color);
    }

    void UpdateVignette()
    {
        if (Vignette == null)
        {
            return;
        }

        // The vignette follows _Color1 (the secondary gradient) scaled by VignetteStrength with
        // its alpha kept; for example (0.4, 0.6, 0.8, 1) at the default 0.75 becomes (0.3, 0.45,
        // 0.6, 1).
        Color color = SkyBoxColor1;
        float alpha = color.a;

        color *= VignetteStrength;
        color.a = alpha;

        SetVignetteColor(color);
    }

    /// <summary>
    /// Replaces only the RGB of both the min and max start colours; each keeps its own alpha, so
    /// alpha variation set in the editor survives.
    /// </summary>
    void UpdateStartColor(ParticleSystem particleSystem, Color color)
    {
        ParticleSystem.MainModule main = particleSystem.main;
        ParticleSystem.MinMaxGradient minMaxGradient = main.startColor;

        Color colorCopy = color;

        colorCopy.a = minMaxGradient.colorMin.a;
        minMaxGradient.colorMin = colorCopy;

        colorCopy.a = minMaxGradient.colorMax.a;
        minMaxGradient.colorMax = colorCopy;

        // MinMaxGradient is a copy, so the edits reach the particle system only when assigned back
        // through the module.
        main.startColor = minMaxGradient;
    }

    void UpdateColorOverTime(ParticleSystem particleSystem, Color color)
    {
        ParticleSystem.ColorOverLifetimeModule colorOverLifetimeModule = particleSystem.colorOverLifetime;


        ParticleSystem.MinMaxGradient minMaxGradient = colorOverLifetimeModule.color;


        Gradient gradient = minMaxGradient.gradient;

        GradientColorKey[] colorKeys = gradient.colorKeys;
        colorKeys[0].color = color;
        colorKeys[1].color = color;

        gradient.SetKeys(colorKeys, gradient.alphaKeys);

        minMaxGradient.gradient = gradient;

        colorOverLifetimeModule.color = minMaxGradient;

    }

}
