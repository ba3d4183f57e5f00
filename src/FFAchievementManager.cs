/*
 * Wraps Unity's Social API for achievements and leaderboards, mapping game-side names in the
 * serialized m_Achievements and m_Leaderboards arrays to platform IDs. OnAuthCB records the login
 * result in m_Loggedin, which gates the report and UI methods, and on success starts loading
 * achievements into m_AchievementList through OnLoadAC. Reporting methods find a config entry by
 * m_Name, send its m_ID to Social, and route the platform's reply to OnUnlockAC, which only logs
 * it. A separate helper queries Android for the Google Play services install state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class FFAchievementManager : SingletonMonoBehaviour<FFAchievementManager>
{
    public delegate void AchievmentCallback(Boolean lResult);
    /// <summary>
    /// The codes from 0 to 18 match those returned by
    /// GooglePlayServicesUtil.isGooglePlayServicesAvailable.
    /// </summary>
    private enum PlayGamesInstallState
    {
		INVALID_PLATFORM = -1,
		SUCCESS = 0,
		SERVICE_MISSING = 1,
		SERVICE_UPDATE_REQUIRED = 2,
		SERVICE_DISABLED = 3,
		SERVICE_INVALID = 9,
		SERVICE_UPDATING = 18,
    };

	[Serializable]
	public class FAchievement
	{
		/// <summary>
		/// Number of steps that make 100 percent in the counted CompleteChallenge overload.
		/// </summary>
		public Int32 m_Count = 0;
        /// <summary>
        /// Game-side key matched by CompleteChallenge; m_ID is the value sent to the platform.
        /// </summary>
        public String m_Name = string.Empty;
        public String m_ID = string.Empty;
        public String m_LocalisationID = string.Empty;
        /// <summary>
        /// Divisor applied to the reported current value, so progress can be passed in finer units
        /// than m_Count counts.
        /// </summary>
        public Int32 m_CountScale = 1;
	}

	[Serializable]
	public class FLeaderboard
	{
        public String m_Name = string.Empty;
        public String m_ID = string.Empty;
        public String m_LocalisationID = string.Empty;
	}

    public FAchievement[] m_Achievements;
	public FLeaderboard[] m_Leaderboards;

    private Boolean m_Loggedin = false;
    public Boolean LoggedIn { get { return m_Loggedin; } }
	
	private Boolean m_LoggingIn = false;
	public Boolean IsLoggingIn { get { return m_LoggingIn; } }
	
	private IAchievement[] m_AchievementList;
	private Dictionary<String, IScore[]> m_ScoreList;

    private AchievmentCallback m_Callback = null;
	
	
	public Boolean SignIn( AchievmentCallback lCallback )
    {
		return false;
    }
    
    public void SignOut()
    {
     
    }

	private void OnAuthCB(Boolean lResult)
	{
		// Clears the in-progress flag first so IsLoggingIn is false even after a failed login.
		m_LoggingIn = false;
		
		User.Instance.SetSetting( "GameCenter", lResult );
		
        m_Loggedin = lResult;

        if (m_Loggedin)
        {
	        // Achievements are loaded only after a successful login; the result arrives later in
	        // OnLoadAC.
	        Social.LoadAchievements( OnLoadAC );
        }

        if (m_Callback != null)
        {
            m_Callback(lResult);
            // Cleared after one call so a stored callback fires once per login response.
            m_Callback = null;
        }

        DebugLog(String.Format("Got Login Response: {0}", lResult.ToString()));
	}

    public void OnLoadAC( IAchievement[] achievements )
    {
        // Replaces any earlier list; GetIAchievement searches this array by platform id.
        m_AchievementList = achievements;

        DebugLog(String.Format("Loaded Achievements: {0}", achievements.Length.ToString()));
    }
	
	public void OnLoadLB( IScore[] lScoreList )
	{
		// The dictionary is created on the first leaderboard load rather than at startup.
		if( m_ScoreList == null )
		{
			m_ScoreList = new Dictionary<String,IScore[]>();
		}
		
		// Every list is stored under the first leaderboard's name; a later load replaces it.
		m_ScoreList[ m_Leaderboards[0].m_Name ] = lScoreList;
	}

    public void CompleteChallenge(String lChallenge)
    {
        if (m_Loggedin && !String.IsNullOrEmpty(lChallenge))
        {
            DebugLog(lChallenge);

			FAchievement lAchievement = GetAchievement(lChallenge);

            if (lAchievement != null)
            {
				// A single-step achievement is reported as 100 percent complete.
				Social.ReportProgress( lAchievement.m_ID, 100.0f, OnUnlockAC );
            }
            else
            {
				Debug.LogError( "Connot find Achievement " + lChallenge );
            }
        }
    }
	
	public void CompleteChallenge(String lChallenge, Int32 lCurrent)
    {
        if (m_Loggedin && !String.IsNullOrEmpty(lChallenge))
        {
			FAchievement lAchievement = GetAchievement(lChallenge);

            if (lAchievement != null)
            {
				// Example: m_Count 20, m_CountScale 1 and lCurrent 5 give (100 / 20) * 5 / 1 = 25
				// percent; with m_CountScale 10, lCurrent 50 gives the same 25.
				Single lPercentage = ((100.0f / lAchievement.m_Count) * lCurrent) / lAchievement.m_CountScale;
				Social.ReportProgress( lAchievement.m_ID, lPercentage, OnUnlockAC );
            }
            else
            {
				Debug.LogError( "Connot find Achievement " + lChallenge );
            }
        }
    }
	
	private IAchievement GetIAchievement( String lChallenge )
	{
        // Matches the platform id, unlike GetAchievement, which matches the configured m_Name.
        for (Int32 i = 0; i < m_AchievementList.Length; ++i)
        {
            if (m_AchievementList[i].id == lChallenge)
            {
                return m_AchievementList[i];
            }
        }
		
		return null;
	}

    private FAchievement GetAchievement(String lChallenge)
    {
        for (Int32 i = 0; i < m_Achievements.Length; ++i)
        {
            if (m_Achievements[i].m_Name == lChallenge)
            {
                return m_Achievements[i];
            }
        }
		
		return null;
    }

    public void OnUnlockAC( Boolean lResult )
    {
        DebugLog(string.Format("OnUnlockAC {0}", lResult.ToString()));
    }  

    public void ShowAchievements()
    {
        if (m_Loggedin)
        {
            Social.ShowAchievementsUI();
        }
    }

    public void ShowLeaderboards()
    {
        if (m_Loggedin)
        {
            Social.ShowLeaderboardUI();
        }
    }

    public void UpdateLeaderboard(String lName, Int32 lScore)
    {
        if (m_Loggedin)
        {
            FLeaderboard lLeaderboard = GetLeaderboard(lName);

            if (lLeaderboard != null)
            {
                // The score goes to the entry's m_ID; the reply is logged by the same handler as
                // achievement reports.
                Social.ReportScore(lScore, lLeaderboard.m_ID, OnUnlockAC);
            }
            else
            {
                Debug.LogError("Connot find Leaderboard " + lName);
            }
        }
    }

    private FLeaderboard GetLeaderboard(String lName)
    {
        for (Int32 i = 0; i < m_Leaderboards.Length; ++i)
        {
            if (m_Leaderboards[i].m_Name == lName)
            {
                return m_Leaderboards[i];
            }
        }

        return null;
    }

	public String GetName()
	{
		// Uses the platform's local user name while logged in, otherwise the fixed name Guest.
		if( m_Loggedin )
		{			
			return Social.localUser.userName;
		}
		
		return "Guest";
	}
    
    public String GetLeaderboardId( FuzzNetClient.HugoTrollRace2.Leaderboard.LeaderboardType lLeaderboardType )
    {
        // The enum member's name must equal an m_Name in m_Leaderboards; if nothing matches, the
        // error is logged and null returned.
        String lFriendlyName = lLeaderboardType.ToString();
        
        for( int i = 0; i < m_Leaderboards.Length; i++ )
        {
            FLeaderboard lLeaderboard = m_Leaderboards[i];
            if(lLeaderboard.m_Name == lFriendlyName)
            {
                return lLeaderboard.m_ID;
            }   
        }
        
        Debug.LogError("[Achievement]Could not find leaderboard with friendly name '" + lFriendlyName + "'.");
        
        return null;
    }
    

    public void DebugLog(String lLog)
    {
        MoonBug.Log(String.Format("[Achievment]{0}", lLog), false);
    }

    private PlayGamesInstallState playServicesInstallState() 
    {
        // Fetches the current Android activity from UnityPlayer and asks Play services for its
        // availability code, which is cast to the enum unchecked, so an unlisted code yields an
        // unnamed value.
        AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass googleApiClientBuilderClass =
            new AndroidJavaClass("com.google.android.gms.common.GooglePlayServicesUtil");
		
        int installState = googleApiClientBuilderClass.CallStatic<int>("isGooglePlayServicesAvailable", activity);
        return (PlayGamesInstallState)installState;
    }
}
