using UnityEngine;

/// <summary>
/// The runners a player can choose, by index into CharacterNames.
/// </summary>
public enum eAvatar
{
    Hugo
}

/// <summary>
/// The game's characters: their names, which of them this build offers, and which the player has unlocked by
/// collecting MaxTokens of their tokens.
/// </summary>
public class CharacterManager : SingletonMonoBehaviour<CharacterManager>
{
    public string[] CharacterNames = new string[0];
    public bool[] CharacterEnabled = new bool[0];
    public int MaxTokens;

    public bool TryConvertToAvatar(int index, out eAvatar avatar)
    {
        avatar = (eAvatar)index;
        return index >= 0 && index < CharacterNames.Length;
    }

    public bool IsCharacterEnabled(int index)
    {
        return index >= 0 && index < CharacterEnabled.Length && CharacterEnabled[index];
    }

    public bool IsCharacterUnlocked(int index)
    {
        return index >= 0 && index < CharacterNames.Length && PlayerPrefs.GetInt("Tokens_" + CharacterNames[index]) >= MaxTokens;
    }
}
