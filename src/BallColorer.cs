/*
 * Applies a chosen color to the ball material and its speed glow, and puts the edited material
 * colors back when the component is destroyed. Start records the ball, wind and spiral material
 * colors and then sets Initialized. A SetupColor call that arrives before that is deferred by a
 * coroutine until the record exists. OnDestroy restores the recorded values, so the materials end
 * with the colors they had at Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BallColorer : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Material Material;
    public Material WindMaterial;
    public Material SpiralMaterial;

    [Header(EditorAttentionHeaders.ForWatchingAndEditor)]
    public BallSpeedGlow SpeedGlow;

    public Color EditorBallColor;
    public Color EditorEmissionColor;
    Color EditorWindColor;

    Color EditorSpiralColor;
    Color EditorSpiralEmissionColor;

    private string EmissionColorKey = "_EmissionColor";

    bool Initialized;

    void Start()
    {
        EditorBallColor = Material.color;
        EditorEmissionColor = Material.GetColor(EmissionColorKey);

        EditorWindColor = WindMaterial.color;

        EditorSpiralColor = SpiralMaterial.color;
        EditorSpiralEmissionColor = SpiralMaterial.GetColor(EmissionColorKey);

        Initialized = true;
    }

    public void SetupColor(Color color, float maxGlowIntensity)
    {
        // If the color were applied before Start, Start would record the new color instead of the
        // edited one, and ResetEditorColors could not restore it.
        if (Initialized == false)
        {
            StartCoroutine( SetupAfterInitialization(color, maxGlowIntensity) );
            return;
        }

        SetupColorInternal(color, maxGlowIntensity);
    }

    private void SetupColorInternal(Color color, float maxGlowIntensity)
    {
        if (Material != null)
        {
            Material.color = color;
        }

        if (SpeedGlow != null)
        {
            SpeedGlow.SetUp(color, maxGlowIntensity);
        }
    }

    private IEnumerator SetupAfterInitialization(Color color, float intensity)
    {
        // Checks once per frame until Start has recorded the colors.
        while (Initialized == false)
        {
            yield return null;
        }

        SetupColorInternal(color, intensity);
    }

    private void ResetEditorColors()
    {
        // Before Start the stored colors are only defaults, so nothing is restored.
        if (Initialized == false)
        {
            return;
        }

        if (Material != null)
        {
            Material.color = EditorBallColor;
            Material.SetColor(EmissionColorKey, EditorEmissionColor);
        }

        if (WindMaterial)
        {
            WindMaterial.color = EditorWindColor;
        }

        if (SpiralMaterial)
        {
            SpiralMaterial.color = EditorSpiralColor;
            SpiralMaterial.SetColor(EmissionColorKey, EditorSpiralEmissionColor);
        }
    }

    void OnDestroy()
    {
        ResetEditorColors();
    }
}
