using UnityEngine;

/// <summary>
/// A curve field of integer values, drawn in the inspector by its IntegerAnimCurveAttribute. Scripts only hold it.
/// </summary>
[System.Serializable]
public class IntegerAnimCurve
{
}

/// <summary>
/// PropertyDrawer settings for an IntegerAnimCurve: the curve's colour and the time and value ranges shown.
/// </summary>
public class IntegerAnimCurveAttribute : PropertyAttribute
{
    public float r;
    public float g;
    public float b;
    public float rangeTimeMin;
    public float rangeTimeMax;
    public float rangeValueMin;
    public float rangeValueMax;

    public IntegerAnimCurveAttribute(float r, float g, float b)
    {
        this.r = r;
        this.g = g;
        this.b = b;
    }

    public IntegerAnimCurveAttribute(float rangeTimeMin, float rangeTimeMax, float rangeValueMin, float rangeValueMax)
    {
        this.rangeTimeMin = rangeTimeMin;
        this.rangeTimeMax = rangeTimeMax;
        this.rangeValueMin = rangeValueMin;
        this.rangeValueMax = rangeValueMax;
    }

    public IntegerAnimCurveAttribute(float r, float g, float b, float rangeTimeMin, float rangeTimeMax, float rangeValueMin, float rangeValueMax)
        : this(rangeTimeMin, rangeTimeMax, rangeValueMin, rangeValueMax)
    {
        this.r = r;
        this.g = g;
        this.b = b;
    }
}
