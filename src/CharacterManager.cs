using UnityEngine;

/// <summary>
/// The runners a player can choose, by index into CharacterNames.
/// </summary>
public enum eAvatar
{
    Hugo
}

/// <summary>
/// The game's characters: their names, which of them this build offers, which the player has unlocked by
/// collecting MaxTokens of their tokens, and the one the player runs with.
/// </summary>
public class CharacterManager : SingletonMonoBehaviour<CharacterManager>
{
    public string[] CharacterNames = new string[0];
    public bool[] CharacterEnabled = new bool[0];
    public int MaxTokens;

    public int CharacterIndex { get; private set; }

    public string CharacterName { get { return CharacterNames[CharacterIndex]; } }

    /// <summary>
    /// The sprite of the current character's tokens.
    /// </summary>
    public string TokenGraphicName { get { return "Icon_Graphic_Token_" + CharacterName; } }

    /// <summary>
    /// Shows the current character again, with its outfit as saved.
    /// </summary>
    public void ResetCharacter()
    {
        ReloadCharacter();
    }

    /// <summary>
    /// Takes up the character the player chose, as saved in their settings.
    /// </summary>
    public void ReloadCharacter()
    {
        int index;
        User.Instance.GetSetting("Outfit_Character", out index);
        CharacterIndex = index;
    }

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
        int tokens;
        return index >= 0 && index < CharacterNames.Length && User.Instance.GetSetting("Tokens_" + CharacterNames[index], out tokens) && tokens >= MaxTokens;
    }
}
