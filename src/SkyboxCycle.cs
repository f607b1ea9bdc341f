/*
 * Colours the skybox with depth. Start clones the skybox material so runtime changes stay on the
 * copy, marks Initialized for Colorer and caches the two colour property IDs; Colorer then
 * replaces the four colours from its palette. Each frame after setup, the primary pair is lerped
 * into _Color2 and the secondary pair into _Color1 by CyclePercent.
 */
using UnityEngine;

public class SkyboxCycle : DepthCycle
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Skybox Skybox;

    [Header(EditorAttentionHeaders.ForWatchingPurposes)]
    public Material Material;
    public bool Initialized;

    public Color StartColor = Color.white;
    public Color EndColor = Color.black;

    public Color SecondaryStartColor = Color.blue;
    public Color SecondaryEndColor = Color.blue;

    int Color1Id;
    int Color2Id;
    
    protected override void Start()
    {
        base.Start();

        Material = Instantiate(Skybox.material);
        Skybox.material = Material;

        Initialized = true;

        Color1Id = Shader.PropertyToID("_Color1");
        Color2Id = Shader.PropertyToID("_Color2");
    }

    protected override void Update()
    {
        base.Update();

        if (SetupDone)
        {
            Color result = Color.Lerp(StartColor, EndColor, CyclePercent);

            // The primary colours drive _Color2 and the secondary ones drive _Color1; Colorer's
            // vignette reads _Color1.
            Material.SetColor(Color2Id, result);

            Color secondaryResult = Color.Lerp(SecondaryStartColor, SecondaryEndColor, CyclePercent);

            Material.SetColor(Color1Id, secondaryResult);
        }
    }
}
