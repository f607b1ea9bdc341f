/*
 * Static helpers that compute new colors channel by channel, keeping the input alpha when changing
 * brightness.
 */
using UnityEngine;

/// <summary>
/// Helper class to manipulate with colors
/// </summary>
public static class ColorManipulator
{
    /// <summary>
    /// From 0 to 1 - whiten, from -1 to 0 - blacken
    /// </summary>
    /// <param name="color"></param>
    /// <param name="correctionFactor"></param>
    /// <returns></returns>
    public static Color ChangeBrightness(Color color, float correctionFactor)
    {
        float red = color.r;
        float green = color.g;
        float blue = color.b;

        // A negative factor scales each channel toward black: -0.25 multiplies by 0.75, so red 0.8
        // becomes 0.6.
        if (correctionFactor < 0)
        {
            correctionFactor = (1 + correctionFactor);
            red *= correctionFactor;
            green *= correctionFactor;
            blue *= correctionFactor;
        }
        else
        {
            // A positive factor moves each channel that fraction of the way to 1: with factor 0.5,
            // red 0.2 becomes 0.8 × 0.5 + 0.2 = 0.6.
            red = (1 - red) * correctionFactor + red;
            green = (1 - green) * correctionFactor + green;
            blue = (1 - blue) * correctionFactor + blue;
        }

        return new Color(red, green, blue, color.a);
    }

    public static Color MixColors(params Color[] colors)
    {
        // Starting from black adds nothing to red, green or blue, so those channels end up as the
        // plain average of the inputs.
        Color finalColor = Color.black;
        int size = colors.Length;
        for (int i = 0; i < size; i++)
        {
            finalColor += colors[i];
        }
        finalColor /= size;

        return finalColor;
    }
}
