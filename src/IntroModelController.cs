using UnityEngine;

/// <summary>
/// Sits on the intro model, the scenery shown at the start line before a run.
/// </summary>
public class IntroModelController : MonoBehaviour
{
}
