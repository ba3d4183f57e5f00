using UnityEngine;

/// <summary>
/// PropertyDrawer for FixedPoint values
/// </summary>
public class FxMathFloat : PropertyAttribute
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FxMathFloat"/> class.
    /// </summary>
    public FxMathFloat()
    {
    }
}

/// <summary>
/// PropertyDrawer template for FixedPoint values, which result in sliders and have a range
/// </summary>
public class FxMathRange : PropertyAttribute
{
    /// <summary>
    /// Bounds are stored as the floats passed, with no check that min is not above max.
    /// </summary>
    public float leftValue;
    public float rightValue;

    /// <summary>
    /// Initializes a new instance of the <see cref="FxMathRange"/> class.
    /// </summary>
    /// <param name="min">Minimum value.</param>
    /// <param name="max">Maximum value.</param>
    public FxMathRange(float min, float max)
    {
        this.leftValue = min;
        this.rightValue = max;
    }
}

/// <summary>
/// Each constructor forwards its arguments to IntegerAnimCurveAttribute unchanged. This type adds
/// no state of its own, only a distinct type.
/// </summary>
public class FxMathAnimCurveAttribute : IntegerAnimCurveAttribute
{
    public FxMathAnimCurveAttribute(float r, float g, float b)
        : base(r, g, b)
    {
    }

    public FxMathAnimCurveAttribute(float rangeTimeMin, float rangeTimeMax, float rangeValueMin, float rangeValueMax)
        : base(rangeTimeMin, rangeTimeMax, rangeValueMin, rangeValueMax)
    {
    }

    public FxMathAnimCurveAttribute(float r, float g, float b, float rangeTimeMin, float rangeTimeMax, float rangeValueMin, float rangeValueMax)
        : base(r, g, b, rangeTimeMin, rangeTimeMax, rangeValueMin, rangeValueMax)
    {
    }
}
