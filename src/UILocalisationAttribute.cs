using UnityEngine;

/// <summary>
/// Marks a field that holds a localisation key, so the inspector offers the keys, those starting with the prefix
/// when one is given.
/// </summary>
public class UILocalisationAttribute : PropertyAttribute
{
    public string prefix;

    public UILocalisationAttribute(string prefix)
    {
        this.prefix = prefix;
    }
}
