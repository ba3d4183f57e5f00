using UnityEngine;

/// <summary>
/// A page of the goals screen, such as the daily event.
/// </summary>
public class GoalsMenu : MonoBehaviour
{
}
