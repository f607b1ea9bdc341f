/*
 * Once the tower generator has finished generating, colours rubble particles with the generator's
 * material colours. It builds a fixed-mode gradient with one key per colour and switches the
 * particle start colour to random-colour mode, so each particle gets one of those colours.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RubbleParticleBehaviour : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public ParticleSystem ParticleSystem;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(ParticleSetupCoroutine());
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator ParticleSetupCoroutine()
    {
        while (TowerGenerator.SceneInstance == null)
        {
            yield return null;
        }

        TowerGenerator generator = TowerGenerator.SceneInstance;

        while (!generator.Generated)
        {
            yield return null;
        }

        List<Color> colors = new List<Color>();

        generator.MaterialChoices.ForEach(x => { colors.Add(x.color); });

        ParticleSystem.MainModule main = ParticleSystem.main;
        ParticleSystem.MinMaxGradient minMaxGradient = main.startColor;

        minMaxGradient.mode = ParticleSystemGradientMode.RandomColor;

        Gradient gradient = new Gradient();
        gradient.mode = GradientMode.Fixed;

        GradientColorKey[] colorKeys = new GradientColorKey[colors.Count];

        // Keys sit at the right end of equal slices: 4 colours give times 0.25, 0.5, 0.75 and 1.
        // In fixed mode, each sample takes the first key at or after it, so each colour covers a
        // quarter of the range.
        float keyUnit = 1f / colors.Count;

        for (int i = 0; i < colors.Count; i++)
        {
            colorKeys[i].color = colors[i];
            colorKeys[i].time = (i + 1) * keyUnit;
        }

        // Fully opaque alpha keys at the same times as the colour keys.
        GradientAlphaKey[] alphaKeys = new GradientAlphaKey[colors.Count];
        for (int i = 0; i < colors.Count; i++)
        {
            alphaKeys[i].alpha = 1f;
            alphaKeys[i].time = (i + 1) * keyUnit;
        }


        gradient.SetKeys(colorKeys, alphaKeys);

        minMaxGradient.gradient = gradient;

        // MinMaxGradient is a copy, so the change applies only when assigned back to startColor.
        main.startColor = minMaxGradient;


    }
    
}
