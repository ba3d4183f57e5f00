using UnityEngine;
using System.Text.RegularExpressions;
using System;
using FuzzNetClient;
using FuzzNetClient.NonSocialNetwork.SignIn;

public class UsernameEntryPage : UISingletonScreen<UsernameEntryPage>
{
	#region Enums
	public enum SoundType
	{
		Regular,
		Gem
	}
	#endregion

	#region Constants
	public const string USER_NAME_KEY = "ChinaUserName";
	public const string FREE_RENAME_KEY = "ChinaFreeRename";
	#endregion

	#region Fields
	[SerializeField] UILabel m_TitleLabel;
	[SerializeField] UILabel m_NameLabel;
	[SerializeField] UIInput m_InputText;

    [SerializeField] AudioClip m_ConfirmSound;
    [SerializeField] AudioClip m_GemSound;
    [SerializeField] UIPlaySound m_ConfirmButtonSound;

	Action<bool> m_Callback;
	#endregion
	#region Properties
	/// <summary>
	/// Returns null, not empty, when no name has been saved, so callers can tell "never named" from
	/// a blank name.
	/// </summary>
	public string Username
	{
		get
		{
			string lUsername = string.Empty;
			if (!User.Instance.GetSetting(USER_NAME_KEY, out lUsername))
			{
				lUsername = null;
			}

			return lUsername;
		}
	}
	/// <summary>
	/// The setter ignores the assigned value and always stores true, so this flag can only be
	/// switched on.
	/// </summary>
	public bool HasRenamedBefore
	{
		get
		{
			bool hasRenamed = false;
			User.Instance.GetSetting(FREE_RENAME_KEY, out hasRenamed);
			return hasRenamed;
		}
		set
		{
			User.Instance.SetSetting(FREE_RENAME_KEY, true);
		}
	}
	#endregion
	#region Overridden or Implemented Methods
	protected override string m_ScreenName 

	{ get { return "EnterNameInternal"; } }	
	#endregion

	#region Methods
	public void ShowMenu(Action<bool> lCallback)
	{
		base.ShowMenu();
		m_Callback = lCallback;

		//display empty name
        m_NameLabel.text = string.Empty;
		m_InputText.value = string.Empty;
		// Every typed character goes through _OnValidate, which keeps the name to letters, digits,
		// underscore and whitespace.
		m_InputText.onValidate = _OnValidate;

		//wording of the title is important!
		//its to be written as "Enter your name"
		m_TitleLabel.text = string.Format( LocalisationManager.Instance.GetLocalisation( LocalisationEnum.Enter_Prefix ), LocalisationManager.Instance.GetLocalisation( LocalisationEnum.Username ) );
	}
    
    public void Deselected()
    {
        Debug.Log("Deselected, setting carret location " + (m_InputText.value.Length - 1) );
        // Places the caret one before the end; with an empty value this gives -1.
        m_InputText.cursorPosition =  m_InputText.value.Length - 1;
    }

	public void EnterPressed()
	{
		// Captured before the request so the name saved on success is the one that was sent, even
		// if the label changes meanwhile.
		string lName = m_NameLabel.text;

		// An empty or null result means no banned word was found; anything else is treated as a
		// rejection.
		string lResult = NaughtyListHelper.Instance.CheckForNaughtyWords(m_NameLabel.text);
        Debug.Log("Naughty check result: " + lResult);
		if (string.IsNullOrEmpty(lResult))
		{
			ConnectNonSocial lConnectRequest = new ConnectNonSocial(AnonymousIdentifierManager.AnonymousIdentifier, m_NameLabel.text);

            lConnectRequest.fuzznetRequestCompleteCallback = (FuzzNetRequest lRequest) =>
				{
                    Debug.Log("Request returned.");
					// A taken name leaves the page open so the player can try another; a
					// connection error in MainMenu or Loading reports false and closes it. Other
					// errors in other states show nothing and leave the page open.
					if (lRequest.fuzznetError != null)
					{
						Debug.Log("[Fuzznet]Error associating username with account" + lRequest.fuzznetError.message);

						//if we get a UserNameAlreadyExists error then we should display an alert message
						//so the player knows they have to change the name
						if (lRequest.fuzznetError is FuzzNetClient.NonSocialNetwork.SignIn.UserNameAlreadyExists)
						{
							Message.Instance.DisplaySimpleMessage(	LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Title.ToString()),
																	LocalisationManager.Instance.GetLocalisation(LocalisationEnum.UsernameAlreadyTaken.ToString()),
								null, null);
						}
                        else if (GameController.Instance.state == GameController.State.MainMenu ||
                            GameController.Instance.state == GameController.State.Loading)
                        {
                            Message.Instance.DisplaySimpleMessage(  LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Title.ToString()),
                                                                    LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Connectivity.ToString()),
                                                                    () => 
                                                                    { 
                                                                        if(m_Callback != null)
                                                                            m_Callback.Invoke(false); ////call callback with connection error: not actuall error, but need to let callback know not to change name
                                                                        HideMenu(); 
                                                                    },
                                                                    null);
                        }
					}
					else //success
					{
						// The name is stored locally only after the server accepts it, so Username
						// never holds an unregistered name.
						User.Instance.SetSetting(USER_NAME_KEY, lName);

						if (m_Callback != null)
							m_Callback.Invoke(true);

						HideMenu();
					}
				};

            Debug.Log("Sending rename request");
            //dont handle the error - we dont want to display the connect error message here
			GameController.Instance.fuzzNetter.Send(lConnectRequest);
		}
		else //naughty!
		{
			Debug.Log("Bad words are bad.");
			Message.Instance.DisplaySimpleMessage(	LocalisationManager.Instance.GetLocalisation(LocalisationEnum.BannedWordTittle.ToString()),
													LocalisationManager.Instance.GetLocalisation(LocalisationEnum.BannedWordMessage.ToString()),
													() => { }, null);
		}
	}

    char _OnValidate(string lText, int lCharIndex, char lAddedChar)
    {
        string newString = lAddedChar.ToString();
        // Strips anything that is not a word or whitespace character; if nothing remains the char
        // is rejected by returning '\0'. E.g. '!' becomes "" and is dropped, 'a' survives.
        if (string.IsNullOrEmpty(Regex.Replace(newString, "[^\\w\\s]", string.Empty)))
            return '\0';

        return lAddedChar;
    }

    /// <summary>
    /// Swaps the clip played by the confirm button, e.g. Gem when the rename costs gems.
    /// </summary>
    public void SetConfirmSoundType(SoundType lType)
    {
        if (lType == SoundType.Gem)
            m_ConfirmButtonSound.audioClip = m_GemSound;
        else
            m_ConfirmButtonSound.audioClip = m_ConfirmSound;
    }
	#endregion
}
