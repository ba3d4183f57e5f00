using UnityEngine;

/// <summary>
/// Plays the game's music and ambient sound.
/// </summary>
public class MusicBehaviour : MonoBehaviour
{
    public enum Music
    {
        Menu
    }

    public enum eAmbient
    {
        Theatre
    }
}
