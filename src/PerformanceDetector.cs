using System.Collections;
using UnityEngine;

/// <summary>
/// Rates the device as a low, medium or high performer, so content can suit it, from its frame rate over a
/// number of frames.
/// </summary>
public class PerformanceDetector : SingletonMonoBehaviour<PerformanceDetector>
{
    /// <summary>
    /// In rising order; a device not yet rated counts above the rest.
    /// </summary>
    public enum PerformanceLevel
    {
        LOW,
        MEDIUM,
        HIGH,
        UNKNOWN
    }

    public PerformanceLevel performanceLevel = PerformanceLevel.UNKNOWN;
    public int sampleFrames = 10;
    public float highFrameRate = 50f;
    public float mediumFrameRate = 28f;

    public bool isComplete { get; private set; }

    public void calculatePerformanceLevel()
    {
        isComplete = false;
        StartCoroutine(Measure());
    }

    private IEnumerator Measure()
    {
        float time = 0f;
        for (int i = 0; i < sampleFrames; i++)
        {
            yield return null;
            time += Time.unscaledDeltaTime;
        }
        float frameRate = sampleFrames / time;
        performanceLevel = frameRate >= highFrameRate ? PerformanceLevel.HIGH : frameRate >= mediumFrameRate ? PerformanceLevel.MEDIUM : PerformanceLevel.LOW;
        isComplete = true;
    }
}
