using UnityEngine;

/// <summary>
/// Plays the game's music and ambient sound: the tracks chosen, and whether they are paused.
/// </summary>
public class MusicBehaviour : SingletonMonoBehaviour<MusicBehaviour>
{
    public enum Music
    {
        Menu
    }

    public enum eAmbient
    {
        Theatre
    }

    public Music playing;
    public eAmbient PlayingAmbient;

    public bool IsPaused { get; private set; }

    public void PauseMusic(bool pause)
    {
        IsPaused = pause;
    }
}
