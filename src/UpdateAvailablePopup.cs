/*
 * Shows a popup announcing an app update, with five labels filled from localised strings fetched
 * from the server. MessageSetup blanks the labels, sends one request for all five strings in the
 * current two-letter language code, and fills the labels when that request succeeds.
 * ReadyToDisplayMessage reports false until that success. Clicking update opens the app store
 * link.
 */
using FuzzNetClient;
using FuzzNetClient.Localisation.Core;

public class UpdateAvailablePopup : UISingletonScreen<UpdateAvailablePopup>, IMessage
{
	#region Fields
	public UILabel title;
	public UILabel content1;
	public UILabel content2;
	public UILabel content3;
	public UILabel content4;
	/// <summary>
	/// Readiness flag for the message interface. It stays false after a failed request, so the
	/// popup is not reported ready to display.
	/// </summary>
	private bool gotText = false;
	#endregion

	#region Overridden or Implemented Methods
	protected override string m_ScreenName
	{
		get
		{
			return "UpdateAvailable";
		}
	}
	#endregion

	#region Public Methods
	//called by onclick in inspector
	public void OnUpdateClicked()
	{
		RateMeScreen.Instance.OpenAppStoreURL();
	}

	#region Message Interface

	public void OnTestMessage(out object pMessageData)
	{
		//this is a UI test screen, not supported for code tests
		pMessageData = null;
	}

	public void MessageSetup(MessageManager.MessageData pMsg)
	{
		// Cleared first so a popup shown again waits for fresh strings instead of reporting ready
		// with the old text.
		gotText = false;
		//blank the labels
		title.text = string.Empty;
		content1.text = string.Empty;
		content2.text = string.Empty;
		content3.text = string.Empty;
		content4.text = string.Empty;

		GetLocalisedStrings lStringReq = new GetLocalisedStrings()
		{
			StringNames = new string[]{	"UpdateAvailable_Title",
										"UpdateAvailable_1",
										"UpdateAvailable_2",
										"UpdateAvailable_3",
										"UpdateAvailable_4"},
			LanguageCode = LocalisationManager.Instance.GetLocalisationAs2CharCode(),
			fuzznetRequestCompleteCallback = (lReq) => 
			{
				if (lReq.fuzznetError != null)
				{
					MoonBug.LogWarning("[UpdateAvailablePopup]Error getting friend strings: " + lReq.fuzznetError.message);
				}
				else //success
				{
					//reenable ready to display
					gotText = true;

					FuzzNetClient.Localisation.Core.GetLocalisedStringsResponse lResponse = lReq.fuzznetResponse as FuzzNetClient.Localisation.Core.GetLocalisedStringsResponse;

					//display the text!
					title.text = FindStringInResponse(lResponse, "UpdateAvailable_Title");
					content1.text = FindStringInResponse(lResponse, "UpdateAvailable_1");
					content2.text = FindStringInResponse(lResponse, "UpdateAvailable_2");
					content3.text = FindStringInResponse(lResponse, "UpdateAvailable_3");
					content4.text = FindStringInResponse(lResponse, "UpdateAvailable_4");
				}
			}
		};
		
		GameController.Instance.fuzzNetter.Send(lStringReq, new BasicFuzzNetter.Options
		{
			networkErrorAsFuzzNetError = true
		});
	}

	public void OnMessageManagerWillShow()
	{

	}

	#endregion
	#endregion

	#region Private Methods
	/// <summary>
	/// Linear search that pairs StringNames[i] with Values[i]. A name absent from the response
	/// yields an empty string, leaving that label blank. For example, if only "UpdateAvailable_1"
	/// comes back, the title lookup returns empty.
	/// </summary>
	private string FindStringInResponse(FuzzNetClient.Localisation.Core.GetLocalisedStringsResponse response, string p)
	{
		for(int i = 0; i < response.StringNames.Length; i++)
		{
			if(response.StringNames[i] == p)
			{
				return response.Values[i];
			}
		}

		return string.Empty;
	}
	#endregion

	public bool ReadyToDisplayMessage()
	{
		return gotText;
	}

	bool IMessage.IsScreenActive
	{
		get
		{
			return IsScreenActive;
		}
	}

}
