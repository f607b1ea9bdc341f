/*
 * Data asset holding the colour palettes: a flat list of tower colours, and background entries
 * that each pair a primary and a secondary start-to-end colour.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ColorTweenData
{
    public Color Start;
    public Color End;
}

[System.Serializable]
public class BackgroundColor
{
    public ColorTweenData PrimaryBackgroundColor;
    public ColorTweenData SecondaryBackgroundColor;
}

public class ColorSetsData : ScriptableObject
{
    public List<Color> TowerColors;
    public List<BackgroundColor> BackgroundColors;
}
