/*
 * Keeps four weighted prize tables, one for each box type, and normalises their odds on Start. A
 * prize is drawn in two stages: first a rarity category, then a prize inside that category. The
 * chosen table entry comes back with quantityAwarded filled in, and RewardPlayerForPrize turns its
 * id into a setting increment or a token grant. UpdateRewardBox rebuilds the Mini table from
 * cached JSON, replacing it with a single category. It also sets the enabled flag and the view cap
 * that CanDisplayMysteryBoxReward checks against the stored view count.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using MiniJSON;
using Network;
using FuzzNetClient.HugoTrollRace2.MysteryBox;
public class MysteryBoxManager : SingletonMonoBehaviour<MysteryBoxManager>
{
    public enum EMysteryBoxType
    {
        Standard,
        Mini,
        Super,
        Gift
    }


    public int RewardBoxMax { get; set; }
    /// <summary>
    /// Stays false until UpdateRewardBox reads a settings payload, so CanDisplayMysteryBoxReward
    /// returns false before then.
    /// </summary>
    private bool RewardBoxEnabled = false;

	public MysteryBoxPrizeDistribution mysteryBoxPrizes = new MysteryBoxPrizeDistribution();
    public MysteryBoxPrizeDistribution mysteryBoxLite = new MysteryBoxPrizeDistribution();
    public MysteryBoxPrizeDistribution superMysteryBox = new MysteryBoxPrizeDistribution();
    public MysteryBoxPrizeDistribution giftMysteryBox = new MysteryBoxPrizeDistribution();

    public void Start ()
	{
		// Each table is normalised here at startup, so prize draws see weights that sum to 1 at
		// both the category level and the prize level.
		NormaliseProbabilities(mysteryBoxPrizes);
		NormaliseProbabilities(mysteryBoxLite);
		NormaliseProbabilities(superMysteryBox);
		NormaliseProbabilities(giftMysteryBox);
	}

	/// <summary>
	/// Any value outside the four listed cases falls through to null.
	/// </summary>
	private MysteryBoxPrizeDistribution GetPrizesFromEnum(EMysteryBoxType type)
	{
		switch(type)
		{
			case EMysteryBoxType.Standard:	return mysteryBoxPrizes;
			case EMysteryBoxType.Mini:		return mysteryBoxLite;
			case EMysteryBoxType.Super:		return superMysteryBox;
			case EMysteryBoxType.Gift:		return giftMysteryBox;
		}

		return null;
	}

    /// <summary>
    /// First rescales each category's prize weights to sum to 1, then rescales the category weights
    /// themselves. For example, prizes 2 and 2 become 0.5 and 0.5, and categories 30 and 70 become
    /// 0.3 and 0.7. Null categories are left out of both sums and are skipped when rescaling.
    /// </summary>
    public void NormaliseProbabilities(MysteryBoxPrizeDistribution prizes)
    {
    	// If the probabilities don't add to 100%, normalise them
    	float sum = 0f;
    	for( int i = 0; i < prizes.m_rarities.Count; i++)
    	{
    		// Reset for every category, so each category's prizes are normalised on their own.
    		float innerSum = 0f;

            if (prizes.m_rarities[i] == null)
                continue;

    		sum += prizes.m_rarities[i].probability;

    		for( int j = 0; j < prizes.m_rarities[i].prizes.Count; j++)
    		{
    			innerSum += prizes.m_rarities[i].prizes[j].probability;
    		}

    		// This is an exact float comparison, so a sum that is already exactly 1 is left
    		// untouched.
    		if(innerSum != 1f)
    		{
    			for( int j = 0; j < prizes.m_rarities[i].prizes.Count; j++)
	    		{
	    			prizes.m_rarities[i].prizes[j].probability = prizes.m_rarities[i].prizes[j].probability / innerSum;
	    		}
    		}
    	}

    	if(sum != 1f)
		{
    		for( int i = 0; i < prizes.m_rarities.Count; i++)
    		{
    			if (prizes.m_rarities[i] == null)
                    continue;

    			prizes.m_rarities[i].probability = prizes.m_rarities[i].probability / sum;
    		}
    	}
    }

    /// <summary>
    /// Walks a running total of prize weights until the random value falls inside one. For example,
    /// with weights 0.2, 0.5 and 0.3 and rand 0.6, the first test fails (0.6 &gt; 0.2) and the
    /// second passes (0.6 &lt;= 0.7). The returned object is the table entry itself, so
    /// quantityAwarded is overwritten on that shared entry on every draw.
    /// </summary>
    public MysteryBoxPrizeDistribution.MysteryBoxPrize GenerateRandomPrize(EMysteryBoxType type = EMysteryBoxType.Standard)
    {
    	// Get the prizes based on what we've been passed through
    	MysteryBoxPrizeDistribution prizes = GetPrizesFromEnum(type);

    	// First work out the category
    	int category = SelectCategory(prizes);

    	// The token count is read before the roll so a token prize can be thrown away when the
    	// character is already at MaxTokens.
    	int tokensOwnedForCharacter = 0;

    	string tokenName = string.Format("Tokens_{0}", CharacterManager.Instance.CharacterName);

		// Grab the characters tokens so that if we're rewarded with one that we already have then we'll grab another reward this time
    	User.Instance.GetSetting(tokenName, out tokensOwnedForCharacter);

		// Now work out which prize once the category is know
    	float rand = UnityEngine.Random.value;
        float current = 0f;

        for(int i = 0; i< prizes.m_rarities[category].prizes.Count; i++)
        {
            if(rand <= current + prizes.m_rarities[category].prizes[i].probability)
            {
            	// Generate the quantity between the prize's minimum and maximum, both included
                prizes.m_rarities[category].prizes[i].quantityAwarded = UnityEngine.Random.Range(prizes.m_rarities[category].prizes[i].quantityMin, prizes.m_rarities[category].prizes[i].quantityMax + 1); 

                // Compare the tokenName with the one that was selected based on the generator so that it can be ignored
                if(prizes.m_rarities[category].prizes[i].m_Id == "MysteryBox_Token" && tokensOwnedForCharacter >= CharacterManager.Instance.MaxTokens)
                {
                	// Generate another reward, we haven't actually took anything away as we have had an RNG, we've just thrown the result away
                    return GenerateRandomPrize(type);
                }

                // The metrics event is logged only for a prize that is kept, after the token
                // re-roll check.
                string eventName = "MysteryBoxPrize";
                
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                
                parameters.Add("Category", prizes.m_rarities[category].m_Id);
                parameters.Add("Prize", prizes.m_rarities[category].prizes[i].m_Id);
                parameters.Add("Quantity", prizes.m_rarities[category].prizes[i].quantityAwarded.ToString());
                MetricsManager.LogEventWithParameters(eventName, parameters);
                
                return prizes.m_rarities[category].prizes[i];
            }

            current += prizes.m_rarities[category].prizes[i].probability;
        }

        // Reached only when rand is larger than the sum of all prize weights in the category.
        return null;
    }

    /// <summary>
    /// Ignored categories keep a 0 entry in localProbability and are skipped in the second pass, as
    /// are categories with zero weight. For example, with weights 0.3, an ignored category and 0.7,
    /// the total is 1.0. A rand of 0.5 passes the first entry (0.3), skips the second, reaches 1.0
    /// on the third and returns 2.
    /// </summary>
    private int SelectCategory(MysteryBoxPrizeDistribution prizes)
    {
        // Calculate the total probability
        float[] localProbability = new float[prizes.m_rarities.Count];
        float totalProb = 0f;
        for (int i = 0; i < prizes.m_rarities.Count; i++)
        {
            // Don't add the probability as it is ignored
            if(prizes.m_rarities[i].ShouldBeIgnored())
            {
                continue;   
            }

            localProbability[i] = prizes.m_rarities[i].probability;
            totalProb += localProbability[i];
        }

        // Run the RNG based on those probabilities
        float rand = UnityEngine.Random.Range(0f, totalProb);

        // The total is reused as a running sum for the cumulative pick.
        totalProb = 0f;

        for (int i = 0; i < localProbability.Length; i++)
        {
            // Skip Zero entries
            if(localProbability[i] == 0f)
            {
                continue;
            }
                
            totalProb += localProbability[i];

            if (rand <= totalProb)
            {
                return i;
            }
        }

        // Something went very wrong if we are here
        return -1;
    }

    /// <summary>
    /// Jackpot and Coin both add coins. An unknown id awards nothing, but the UI is still
    /// refreshed.
    /// </summary>
    public void RewardPlayerForPrize(MysteryBoxPrizeDistribution.MysteryBoxPrize prize)
    {
        switch(prize.m_Id)
        {
            case "MysteryBox_Jackpot":
            case "MysteryBox_Coin":
                User.Instance.IncrementSetting("Currency_Coins", prize.quantityAwarded);
            break;
            
            case "MysteryBox_Board":
                User.Instance.IncrementSetting("Boost_Skateboard", prize.quantityAwarded);
            break;

            case "MysteryBox_ScoreBoost":
                User.Instance.IncrementSetting("Boost_ScoreBoost", prize.quantityAwarded);
            break;

            case "MysteryBox_StartBoost":
                User.Instance.IncrementSetting("Boost_BoostStart", prize.quantityAwarded);
            break;

            case "MysteryBox_Token":

                int tokensOwnedForCharacter = 0;

                string tokenName = string.Format("Tokens_{0}", CharacterManager.Instance.CharacterName);

                User.Instance.GetSetting(tokenName, out tokensOwnedForCharacter);

                // The award is capped to the room left under MaxTokens. For example, with a cap of
                // 5, 3 tokens owned and 4 awarded, the player gets 2.
                int tokensToReward = Mathf.Min(prize.quantityAwarded, CharacterManager.Instance.MaxTokens - tokensOwnedForCharacter);

                HugoController.Instance.AddTokens(tokensToReward, true);

            break;

            case "MysteryBox_Gem":
                User.Instance.IncrementSetting("Currency_Gems", prize.quantityAwarded);
            break;
        }

        UI.Instance.UpdateValues();
    }

    /// <summary>
    /// The first video of a UTC day pays gems and resets the day's counters, including
    /// RewardBoxViews. Later videos that day instead open the Mini mystery box page and bump the
    /// video count.
    /// </summary>
    internal void RewardDailyVideoAd()
    {
        int count = GameController.Instance.dailyVideoGemRewards;

        int lastDay = 0;
        User.Instance.GetSetting("LastGemVideo",out lastDay);

        // Packs year, month and day into one int so that each calendar day compares as a different
        // value.
        int compDay = DateTime.UtcNow.Year + DateTime.UtcNow.Month * 10000 + DateTime.UtcNow.Day * 1000000;

        if (lastDay != compDay)
        {
            User.Instance.SetSetting("LastGemVideoCount", 1);
            User.Instance.SetSetting("LastGemVideo", compDay);
            User.Instance.SetSetting("RewardBoxViews", 0);

            User.Instance.IncrementSetting("Currency_Gems", count);

            Message.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation("Congratulations"), string.Format(LocalisationManager.Instance.GetLocalisation("VideoRewardComplete"), count));
        }
        else 
        {
            // The type is set before the menu is shown, so the page opens on the Mini table.
            MysteryBoxRewardsPage.SetType(EMysteryBoxType.Mini);
            MysteryBoxRewardsPage.Instance.ShowMenu();
            User.Instance.IncrementSetting("LastGemVideoCount", 1);
        }
    }
    /// <summary>
    /// Uses the bundled settings when nothing is stored yet or when the bundled timestamp is newer
    /// than the stored one, and saves them with their timestamp. Otherwise it reuses the stored
    /// JSON. If no JSON is found, the Mini table is left as it was.
    /// </summary>
    internal void UpdateRewardBox()
    {
        string precache = null;
        long cacheTimeStamp;

        bool foundSetting = User.Instance.GetSetting("MysteryBoxSettingsTimestamp", out cacheTimeStamp);

        TextAsset ta = Resources.Load(NetworkInitialiser.ClientBuildType +  "/PreCached_LuckyDiceTimestamp") as TextAsset;

        long newTimestamp = 0;

        if (ta != null)
        {
            // long.Parse throws if the resource text is not a whole number. A missing resource
            // leaves the timestamp at 0.
            newTimestamp = long.Parse(ta.text);
        }

        if (!foundSetting || newTimestamp > cacheTimeStamp)
        {
            ta = Resources.Load(NetworkInitialiser.ClientBuildType +  "/PreCached_LuckyDice") as TextAsset;

            if (ta != null)
            {
                precache = ta.text;
                User.Instance.SetSetting("MysteryBoxSettings", precache);
                User.Instance.SetSetting("MysteryBoxSettingsTimestamp", newTimestamp);
            }
            else
            {
                Debug.LogError("Unable to load precache for lucky dice.");
            }          
        }
        else if (foundSetting)
        {
            User.Instance.GetSetting("MysteryBoxSettings", out precache);
        }

        if (precache != null)
        {

            mysteryBoxLite.m_rarities.Clear();

            MysteryBoxPrizeDistribution.Rarities rarity = new MysteryBoxPrizeDistribution.Rarities();
            // This is the only category in the Mini table, so it takes all the category weight.
            rarity.probability = 1f;
            rarity.prizes = new List<MysteryBoxPrizeDistribution.MysteryBoxPrize>();

            MysteryBoxResponse resp = new MysteryBoxResponse();
            resp.Deserialise(Json.Deserialize(precache) as Dictionary<string, object>);
            RewardBoxEnabled = resp.IsEnabled;
            RewardBoxMax = resp.MaxAdViews;
            // When the box is disabled, the category is still added but holds no prizes.
            if (RewardBoxEnabled)
            {
                for (int i = 0; i < resp.PrizeList.Length; i++)
                {
                    MysteryBoxPrizeDistribution.MysteryBoxPrize prize = new MysteryBoxPrizeDistribution.MysteryBoxPrize();

                    prize.m_Id = resp.PrizeList[i].prizeName;
                    prize.probability = (float)resp.PrizeList[i].probability;
                    prize.quantityMax = resp.PrizeList[i].quantityMax;
                    prize.quantityMin = resp.PrizeList[i].quantityMin;
                    prize.m_rewardModel = ModelFromID(resp.PrizeList[i].prizeName);

                    rarity.prizes.Add(prize);
                }
            }

            mysteryBoxLite.m_rarities.Add(rarity);

        }
    }

    /// <summary>
    /// Maps a prize id to a resource path under MysteryBox. An id with no case is reported through
    /// an error log.
    /// </summary>
    private GameObject ModelFromID(string prizeId)
    {
        string mesh = null;
        switch (prizeId)
        {
            case "MysteryBox_Jackpot":
                mesh = "MysteryBox/JackPot";
                break;
            case "MysteryBox_Coin":
                mesh = "MysteryBox/LootBag";
                break;
            case "MysteryBox_Board":
                mesh = "MysteryBox/skateboard";
                break;
            case "MysteryBox_ScoreBoost":
                mesh = "MysteryBox/Multiplier";
                break;
            case "MysteryBox_StartBoost":
                mesh = "MysteryBox/Boost";
                break;
            case "MysteryBox_Token":
                mesh = "MysteryBox/CharacterToken";
                break;
            case "MysteryBox_Gem":
                mesh = "MysteryBox/Gems";
                break;

        }
        if (mesh == null)
        {
            Debug.LogError(string.Format("Could not find mesh for id {0}", prizeId));
        }
        return (GameObject)Resources.Load(mesh);
    }

    /// <summary>
    /// True only when the box is enabled and views are below the cap. For example, with a cap of 3,
    /// 2 views gives true and 3 gives false.
    /// </summary>
    internal bool CanDisplayMysteryBoxReward()
    {

        int count = 0;
        User.Instance.GetSetting("RewardBoxViews", out count);

        if (RewardBoxEnabled && count < RewardBoxMax)
        {
            return true;
        }
        else
        {
            return false;
        }

    }


}
