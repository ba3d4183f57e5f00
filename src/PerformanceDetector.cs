/// <summary>
/// Rates the device as a low, medium or high performer, so content can suit it.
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
}
