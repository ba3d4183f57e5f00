using System;
using UnityEngine;

/// <summary>
/// The background and foreground colours of a row.
/// </summary>
[Serializable]
public class ColourData
{
    public Color BgColor;
    public Color FgColor;
}
