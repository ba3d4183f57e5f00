/*
 * Builds the friends leaderboard once the base page reports a connection. It fetches friend
 * scores, then friend run counts, and only when both arrive does it rebuild the grid with one tile
 * per score. Each tile gets NGUI event delegates bound to that friend's run counter, so its
 * buttons call OnCollect or OnPoke with the right friend. Poking and collecting each send a
 * FuzzNet request, then update missions, metrics, coins or saved settings.
 */
using UnityEngine;
using System.Collections.Generic;
using FuzzNetClient;
using FuzzNetClient.HugoTrollRace2.FriendInteraction;
using FuzzNetClient.HugoTrollRace2.LeaderboardOverride;
using FuzzNetClient.Leaderboards.Standard;

public class FriendsPage : SocialPageBase
{
	[SerializeField]
	float m_RepositionOffset;

    [SerializeField]
	[Header("-= Colours =-")]
	protected ColourData m_RowColour = new ColourData()
	{
		BgColor = new Color(0.77f, 0.77f, 0.77f, 1f),
		FgColor = new Color(1f, 1f, 1f, 1f),
	};

    [SerializeField]
	protected ColourData m_MeRowColour = new ColourData()
	{
		BgColor = new Color(0.33f, 0.41f, 0.80f, 1f),
		FgColor = new Color(1, 1, 1, 1)
	};

	protected override void OnConnected()
	{
		base.OnConnected();

		// Run counts are requested only after the scores arrive. A null result at either stage
		// shows the refresh error and leaves the grid as it was.
		LeaderboardHelper.GetFriendsLeaderboard(true, (lScores) =>
			{
				if (lScores == null)
				{
					_DisplayError( LocalisationManager.Instance.GetLocalisation( LocalisationEnum.Error_LeaderboardRefreshing));
					return;
				}

				LeaderboardHelper.GetFriendsRunCounts(delegate(FriendRunCounter[] lRuns)
					{
						if (lRuns == null)
						{
							_DisplayError( LocalisationManager.Instance.GetLocalisation( LocalisationEnum.Error_LeaderboardRefreshing));
							return;
						}

						_GenerateFriendsLeaderboardContent(lScores, lRuns);
					});
			});
	}

	private void _GenerateFriendsLeaderboardContent(LeaderboardEntry[] lScores, FriendRunCounter[] lRunCounts)
	{
		// Old rows are cleared first, so each new connection rebuilds the list rather than
		// appending to it.
		Generic.DestroyChildren(m_FFGrid.transform);
		for (int i = 0; i < lScores.Length; ++i)
		{
			LeaderboardEntry entry = lScores[i];
			GameObject child = (GameObject) Instantiate(this.m_ListTemplate);
			child.name = string.Format("LBEntry_{0}", i);
			Generic.ObjectAttach(child.transform, m_FFGrid.transform);

			FriendRunCounter counter = null;
			// A linear search pairs each score with its run counter by user identifier, and the
			// first match wins. A friend with no counter keeps null, which shows a count of 0 and
			// removes the poke action.
			for (int k = 0; k < lRunCounts.Length; k++)
			{
				if (lRunCounts[k].User.Identifier.Equals(lScores[i].User.Identifier))
				{
					counter = lRunCounts[k];
					break;
				}
			}

			RunCountLeaderboardTile tile = child.GetComponent<RunCountLeaderboardTile>();

			// Each delegate finds its method by name and passes the bound counter as its first
			// parameter when the tile's button fires.
			EventDelegate onCollectCb = new EventDelegate(this, "OnCollect");
			onCollectCb.parameters[0].value = counter;
			EventDelegate onPokeCb = new EventDelegate(this, "OnPoke");
			onPokeCb.parameters[0].value = counter;
			if (counter == null || counter.User == null || string.IsNullOrEmpty(counter.User.Identifier))
			{
				onPokeCb = null;
			}

			ColourData c = entry.IsMe ? m_MeRowColour : m_RowColour;
			// Rank is one-based: the third score (i = 2) is shown as rank 3.
			tile.Init(entry, counter == null ? 0 : counter.Count, i + 1, c.BgColor, c.FgColor, onCollectCb, onPokeCb, this);
		}

		if(lScores.Length > 0)
		{
			m_DragControll.SetActive(true);
		}

		m_ItemTable.Reposition();
		m_FFGrid.ResetPosition();

		// This step runs after the table and grid have been laid out, and it moves the grid down
		// by m_RepositionOffset in local units.
		m_FFGrid.transform.localPosition = m_FFGrid.transform.localPosition - ( Vector3.up * m_RepositionOffset);

		m_LoadingIndicator.SetActive(false);

		BadgeManager.Instance.RefreshBadgesForScreen(GetComponent<UIPanel>());
	}
		
	public void OnPoke( FriendRunCounter lFriendRunCounter )
	{
		string facebookId = lFriendRunCounter.User.Identifier;

		string playerName;
		User.Instance.GetSetting( "FacebookName", out playerName );
		string message = string.Format(LocalisationManager.Instance.GetLocalisation("PokeMessage"), playerName);

		PokeFriend pokeFriendRequest = new PokeFriend( facebookId )
		{
			fuzznetRequestCompleteCallback = ( lReq ) =>
			{
				if( lReq.fuzznetResponse == null || lReq.fuzznetError is FuzznetNetworkAccessError )
				{
					Debug.LogError( "Could not poke friend. " + lReq.fuzznetError.message );

					string pokeFinishMessage = "PokeFriendFailed";

					Dictionary<string, string> pokeFinishParams = new Dictionary<string, string>();
					pokeFinishParams.Add("Error Message", lReq.fuzznetError.message);

					MetricsManager.LogEventWithParameters(pokeFinishMessage, pokeFinishParams);
					return;
				}
				else
				{
					// ADd to mission count
					MissionManager.Instance.IncrementMissionScore(Mission.EObjectiveType.k_pokeFriends);
					MetricsManager.LogEvent("PokeFriend");
				}
			}
		};

		// The last-poke time is saved straight after sending, without waiting for the reply. It is
		// stored as milliseconds since the Unix epoch in UTC, so one second past the epoch stores
		// 1000.
		GameController.Instance.fuzzNetter.Send(pokeFriendRequest, new BasicFuzzNetter.Options() { networkErrorAsFuzzNetError = true } ); 

		// Set last time poked in preferences
		User.Instance.SetSetting(
			string.Format("LastPoke-{0}", facebookId),
			(long)(FuzzNetTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).TotalMilliseconds));

		// The pressed button loses its handlers and is hidden, so this tile cannot poke the same
		// friend again.
		UIButton.current.onClick.Clear();
		UIButton.current.gameObject.SetActive(false);
	}

	private void OnCollect( FriendRunCounter lFriendRunCounter )
	{
		// The button is read now, while the click is being handled, because the completion
		// callback runs later and needs it to find its tile.
		UIButton activeButton = UIButton.current;

		CollectFriendRaceCount collectRunCountRequest = new CollectFriendRaceCount
		{
			Identifiers = new string[] { lFriendRunCounter.User.Identifier },
			fuzznetRequestCompleteCallback = ( lReq ) =>
			{
				if( lReq.fuzznetError != null )
				{
					MoonBug.LogWarning( "[Leaderboards]Error collecting from friend: " + lReq.fuzznetError.message );
					return;
				}

				// The reward is a fixed 250 coins, whatever the friend's count was. The counter is
				// then zeroed and the tile redrawn with 0.
				int coinsCollected = 250;

				// update counter model to take it all
				lFriendRunCounter.Count = 0;

				// Add currency to the user
				User.Instance.IncrementSetting("Currency_Coins",coinsCollected);

				// Update local model
				MissionManager.Instance.IncrementMissionScore( Mission.EObjectiveType.k_collectFriendCoins );

				// Update the UI
				RunCountLeaderboardTile tile = activeButton.GetComponentInParent<RunCountLeaderboardTile>();
				tile.RefreshUI(0);
			}
		};

		GameController.Instance.fuzzNetter.Send(collectRunCountRequest, new BasicFuzzNetter.Options() { networkErrorAsFuzzNetError = true } );
	}
}
