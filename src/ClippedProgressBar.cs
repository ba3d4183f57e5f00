using UnityEngine;

/// <summary>
/// A bar filled to a value from 0 to 1 by clipping its widget to that share of its width; a new value is reached
/// over the given seconds.
/// </summary>
public class ClippedProgressBar : MonoBehaviour
{
    public UIWidget m_Fill;
    public int m_FullWidth = 100;

    private float m_From;
    private float m_To;
    private float m_Duration;
    private float m_Elapsed;

    public float Value { get; private set; }

    public void SetValue(float value, float seconds)
    {
        m_From = Value;
        m_To = Mathf.Clamp01(value);
        m_Duration = seconds;
        m_Elapsed = 0f;
        if (seconds <= 0f) Apply(m_To);
    }

    private void Update()
    {
        if (m_Duration <= 0f || Value == m_To) return;
        m_Elapsed += Time.unscaledDeltaTime;
        Apply(Mathf.Lerp(m_From, m_To, m_Elapsed / m_Duration));
    }

    private void Apply(float value)
    {
        Value = value;
        if (m_Fill != null) m_Fill.width = Mathf.RoundToInt(m_FullWidth * value);
    }
}
