using UnityEngine;

/// <summary>
/// Marks a child of a track piece; with ignore set, the child is deleted when the piece is finalised as an instance.
/// </summary>
public class TrackChildInfo : MonoBehaviour
{
    public bool ignore;
}
