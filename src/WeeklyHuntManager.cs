/*
 * Runs a hunt of kMaxWeeks weeks in which collected tokens count toward a per-week target and an
 * overall total. Start must run first. It zeroes stored counters when the configured start date
 * has changed, loads the per-week counts, derives _week from the clock and sets up the HUD label.
 * TokenCollected then advances the current week's counter, sets the prize flag that CollectPrize
 * consumes, and persists progress through User settings. RewardProduct and the upsell and
 * overall-prize checks combine store lookups with the user's purchases.
 */
using UnityEngine;
using System;
using FuzzNetClient.HugoTrollRace2.StoreItems;
using FuzzNetClient.Store.Core;

/// <summary>
/// Settings for one hunt week: m_Id chooses the prize in CollectPrize and the localisation key in
/// GetPrizeName, and a non-empty m_RewardProductOverride replaces the default reward product name.
/// </summary>
[Serializable]
public class WeeklyHuntData
{
	public string m_Id = "_Platform";
	public int m_tokenQuantity = 20;
	public string m_atlasSprite;
	public int m_rewardQuantity = 5;
    public GameObject m_rewardModel;
    public string m_RewardProductOverride;
}

public class WeeklyHuntManager : SingletonMonoBehaviour< WeeklyHuntManager > 
{	
	/// <summary>
	/// Start reads and resets exactly three HuntCount settings, so this count must stay in step
	/// with them.
	/// </summary>
	public const int kMaxWeeks = 3;

	/// <summary>
	/// Each week lasts this many days from HuntStartDate; GetCurrentWeek and GetTimeLeftAsString
	/// both use it.
	/// </summary>
	public int WeeklyHuntDurationDays = 7;
	public int WeeklyHuntGrandPrizeTokenQuantity = 30;

	[SerializeField]
	private DateTimeProperty HuntStartDateWorld = new DateTimeProperty(DateTime.Now);
    [SerializeField]
    private DateTimeProperty HuntStartDateChina = new DateTimeProperty(DateTime.Now);

    /// <summary>
    /// All schedule calculations read HuntStartDateChina through this property.
    /// </summary>
    public DateTimeProperty HuntStartDate { get { return HuntStartDateChina; } }

    /// <summary>
    /// Indexed by week minus one; GetTarget, GetPrizeImage, GetPrizeName and CollectPrize do not
    /// clamp that index.
    /// </summary>
    public WeeklyHuntData[] m_huntData = new WeeklyHuntData[kMaxWeeks];
           /// <summary>
           /// Owning any of these item ids makes CanUpsellReward return false.
           /// </summary>
           public int[] AdditionalDiscountIDs;
    /// <summary>
    /// overallCount is loaded once in Start; TokenCollected increments the stored HuntOverall
    /// setting rather than this field, and IsOverallComplete reads the setting.
    /// </summary>
    [HideInInspector]
    public int overallCount = 0;

    public string CelebrityScoopRewardProductName;
    public string CelebrityScoopRewardProductCategory = "Outfits";

	private UILabel _hudCounterLabel;
	/// <summary>
	/// The current week, numbered from 1 and set by GetCurrentWeek; kMaxWeeks + 1 means the hunt is
	/// over.
	/// </summary>
	[HideInInspector]
	public int _week = 1;
	/// <summary>
	/// Token count per week at index week minus one, capped at that week's target by
	/// TokenCollected.
	/// </summary>
	readonly int[] _counter = new int[kMaxWeeks];
	/// <summary>
	/// Set when a week's target is first reached; CollectPrize clears it.
	/// </summary>
	private bool _huntPrizeEarned = false;
    public bool MenuActive { get; set; }
    private StoreItem _rewardProduct = null;
    public StoreItem RewardProduct
    {
        get {     
            // A found product is cached for this component's lifetime; a null lookup is retried on
            // the next read.
            if(_rewardProduct == null)
            {
                _rewardProduct = StoreManager.Instance.FindItemName(CelebrityScoopRewardProductCategory, GetCurrentRewardProductName());
            }
            return _rewardProduct; 
        }
    }

    public bool WaitingToAwardPrize { get { return _huntPrizeEarned; } }
    public bool WaitingToAwardOverallPrize
    {
        get { 
            bool hasGrandPrize = false;
            // Without a reward product there is no grand prize to award.
            if(RewardProduct == null) return false;
            // A product whose only reward is an item reference is judged by ownership of that
            // item, and any other product by ownership of itself; an unresolved reference counts
            // as not owned.
            if(RewardProduct.Rewards != null && RewardProduct.Rewards.Length == 1 && RewardProduct.Rewards[0] is ItemReferenceReward)
            {
                StoreItem grandPrizeItem = StoreManager.Instance.FindItemFromReference(RewardProduct.Rewards[0] as ItemReferenceReward);
                if(grandPrizeItem != null)
                {
                    hasGrandPrize = User.Instance.CheckPurchase(grandPrizeItem.ItemId);
                }
            }
            else
            {
                hasGrandPrize = User.Instance.CheckPurchase(RewardProduct.ItemId);
            }
            return IsOverallComplete() && !hasGrandPrize; 
        }
    }

    public void Start()
    {
        long prevStartEpoch;
        User.Instance.GetSetting("HuntStart", out prevStartEpoch);
        // A changed start epoch marks a new hunt, so the stored per-week and overall counts are
        // zeroed before loading.
        if (prevStartEpoch != HuntStartDate.GetEpoch())
        {
            User.Instance.SetSetting("HuntStart", HuntStartDate.GetEpoch());
            User.Instance.SetSetting("HuntCount1", 0);
            User.Instance.SetSetting("HuntCount2", 0);
            User.Instance.SetSetting("HuntCount3", 0);
            User.Instance.SetSetting("HuntOverall", 0);
        }


        User.Instance.GetSetting("HuntCount1", out _counter[0]);
        User.Instance.GetSetting("HuntCount2", out _counter[1]);
        User.Instance.GetSetting("HuntCount3", out _counter[2]);

        User.Instance.GetSetting("HuntOverall", out overallCount);

        _week = GetCurrentWeek();

        var HUDEndless = UI.Instance.GetHUDEndlessPage;

        // The HUD counter shows only while a week is running and its target is not yet met, as
        // count / target such as 7 / 20; otherwise it is hidden and detached from its parent.
        if (_week <= kMaxWeeks && !IsComplete())
        {
            HUDEndless.m_tokenHUDRef.SetActive(true);
            _hudCounterLabel = UI.Instance.GetLabel("ManagedLabel Tokens");
            _hudCounterLabel.text = string.Format("{0} / {1}", _counter[_week-1], GetTarget(_week));
        }
        else
        {
            HUDEndless.m_tokenHUDRef.SetActive(false);
            HUDEndless.m_tokenHUDRef.transform.parent = null;
        }

        // Registers DebugCompleteWeeklyHunt under id 21 with a display label.
        MoonBug.AddFunction(21, "Instant Complete Weekly Hunt", DebugCompleteWeeklyHunt);
    }

    private void DebugCompleteWeeklyHunt()
    {
        if (AreAllWeeksDone()) return;
        // Filling the counter to the target makes IsComplete true, so the prize flag is set and
        // the week is saved under HuntCount plus the week number, such as HuntCount2.
        _counter[_week - 1] = GetTarget(_week);

        if (_hudCounterLabel != null)
        {
            _hudCounterLabel.text = string.Format("{0} / {1}", _counter[_week - 1], GetTarget(_week));
        }

        if ( IsComplete() )
        {
            _huntPrizeEarned = true;
        }

        User.Instance.SetSetting("HuntCount" + _week, _counter[_week - 1]);
    }

	/// <summary>
	/// The week is counted from 1, so week 1 reads m_huntData[0]; values outside
	/// 1..m_huntData.Length are not clamped.
	/// </summary>
	public int GetTarget(int week)
	{
		return m_huntData[week - 1].m_tokenQuantity;
	}

	public string GetPrizeImage(int i)
	{
		return m_huntData[i-1].m_atlasSprite;
	}

	/// <summary>
	/// With quantity 5 the result is "5 x " followed by the plural localisation of m_Id for 5.
	/// </summary>
	public string GetPrizeName(int i)
	{
		return string.Format("{0} x {1}",
			m_huntData[i-1].m_rewardQuantity,
			LocalisationManager.Instance.GetLocalisationPlural(m_huntData[i-1].m_Id, m_huntData[i-1].m_rewardQuantity));
	}

	public int GetPrizeQuantity(int lWeek)
	{
		// Clamped, unlike GetTarget: with three entries, week 0 reads entry 0 and week 4 reads
		// entry 2.
		return m_huntData[Mathf.Clamp(lWeek - 1, 0, m_huntData.Length - 1)].m_rewardQuantity;
	}

	public int GetCurrentWeek()
	{
        var week = kMaxWeeks + 1; //Set it out of range first to avoid null refs

        var start_date = HuntStartDate.Time;

        // With 7-day weeks, 3 days after the start gives 1, 10 days gives 2, 20 gives 3, and 21 or
        // more keeps 4; any time before the start also gives 1. DateTime.Now is local time.
        if ( DateTime.Now < start_date.AddDays( WeeklyHuntDurationDays ) )
        {
            week = 1;
        }
        else if( DateTime.Now < start_date.AddDays( WeeklyHuntDurationDays * 2 ) )
        {
            week = 2;
        }
        else if ( DateTime.Now < start_date.AddDays(WeeklyHuntDurationDays * 3))
        {
            week = 3;            
        }   

        return week;
	}
	
	internal void TokenCollected()
	{        
        if (_week <= kMaxWeeks)
        {
            // Completion is read before the increment so the prize flag fires only on the token
            // that reaches the target. With target 20, the token taking 19 to 20 sets the flag and
            // saves 20. Later tokens leave the counter at 20 and skip the save, but still add 1 to
            // HuntOverall.
            var lComplete = IsComplete();
            _counter[_week - 1] = Mathf.Min(_counter[_week - 1] + 1, GetTarget(_week)); // Ensure we don't go over

            if (_hudCounterLabel != null)
            {
                _hudCounterLabel.text = string.Format("{0} / {1}", _counter[_week - 1], GetTarget(_week));
            }

            if (IsComplete() && !lComplete)
            {
                _huntPrizeEarned = true;
            }

			if (!lComplete)
			{
				User.Instance.SetSetting("HuntCount" + _week, _counter[_week - 1]);
			}
				
            User.Instance.IncrementSetting("HuntOverall", 1);
        }
        else
        {
            Debug.LogWarning("Should not be here. We can't collect tokens at the moment");
        }
	}

	public void CollectPrize()
	{
		// Requires _week in 1..kMaxWeeks. Each listed id adds m_rewardQuantity to one user
		// setting; unrecognised ids grant nothing, but the prize flag is still cleared.
		int lQuantity = m_huntData[_week - 1].m_rewardQuantity;
		switch (m_huntData[_week - 1].m_Id)
		{
		case "MysteryBox_Coin":
			User.Instance.IncrementSetting("Currency_Coins", lQuantity);
			break;
		case "MysteryBox_Board":
			User.Instance.IncrementSetting("Boost_Skateboard", lQuantity);
			break;
		case "MysteryBox_StartBoost":
			User.Instance.IncrementSetting("Boost_BoostStart", lQuantity);
			break;
		case "Gem":
			User.Instance.IncrementSetting("Currency_Gems", lQuantity);
			break;
		default:
			break;
		}

        _huntPrizeEarned = false;
	}
	
	internal bool IsComplete()
	{
        // Checked first because _counter and m_huntData have no entry for week kMaxWeeks + 1.
        if (AreAllWeeksDone())
        {
            return true;
        }

        return _counter[_week-1] >= GetTarget(_week);
	}

    public bool AreAllWeeksDone()
    {
        if (_week > kMaxWeeks)
        {
            return true;
        }            
        
        return false;
    }

    public bool IsOverallComplete()
    {
        int overallHuntCounter;
        // Reads the stored total rather than overallCount; with the default 30, the thirtieth
        // token completes it.
        User.Instance.GetSetting("HuntOverall",out overallHuntCounter);
        return overallHuntCounter >= WeeklyHuntGrandPrizeTokenQuantity;
    }
    
	internal WeeklyHuntData GetCurrentHuntPrize()
	{
		// Past the end of the hunt this returns the last week's data instead of going out of
		// range.
		return m_huntData[Mathf.Min(_week, kMaxWeeks) - 1];
	}
	
	public int GetCounter(int weekIdx)
	{
		// weekIdx counts from 0, unlike the week taken by GetTarget, which counts from 1.
		return _counter[weekIdx];
	}

    internal bool CanUpsellReward()
    {        
        // An upsell is offered only when the reward product exists and is not owned, no discount
        // id is owned, and at least one referenced reward item resolves and is not yet owned.
        if (RewardProduct == null)
        {
            return false;
        }

        if (User.Instance.CheckPurchase(RewardProduct.ItemId))
        {
            return false;
        }

        if (AdditionalDiscountIDs != null && AdditionalDiscountIDs.Length > 0)
        {
            for (var i = 0; i < AdditionalDiscountIDs.Length; i++)
            {
                if (User.Instance.CheckPurchase(AdditionalDiscountIDs[i]))
                {
                    return false;
                }
            }
        }

        var hasItemFromRewards = false;
        for (int i = 0; RewardProduct.Rewards != null && i < RewardProduct.Rewards.Length; i++)
        {            
            var item = StoreManager.Instance.FindItemFromReference(RewardProduct.Rewards[i] as ItemReferenceReward);
            if (item != null && !User.Instance.CheckPurchase(item.ItemId))
            {
                hasItemFromRewards = true;
                break;
            }
        }

        if(!hasItemFromRewards)
        {
            return false;
        }

        return true;
        
    }


	public string GetTimeLeftAsString(int week)
	{
	    string output;
	    TimeSpan timeLeft;
		DateTime dt;
		// A week of -1 asks for time left in the whole hunt, i.e. duration times kMaxWeeks.
		if (week == -1)
		{
			timeLeft = HuntStartDate.Time.AddDays(WeeklyHuntManager.Instance.WeeklyHuntDurationDays*kMaxWeeks) - DateTime.Now;
			// Past the end the span is clamped to zero, which formats as 00:00:00.
			if (timeLeft.TotalSeconds <= 0)
				timeLeft = new TimeSpan(0);


			dt = DateTime.MinValue.Add(timeLeft);


			// Over a day left gives whole days plus one, so 2 days 5 hours gives 3. Otherwise the
			// span is added to DateTime.MinValue and formatted as HH:mm:ss, such as 05:03:09.
			if (timeLeft > TimeSpan.FromDays(1))
			{
				return (string.Format(timeLeft.TotalSeconds > (24*60*60) ? LocalisationManager.Instance.GetLocalisation ("Days") : LocalisationManager.Instance.GetLocalisation ("Day"), timeLeft.Days+1));
			}
			return string.Format (LocalisationManager.Instance.GetLocalisation("DailyChallenge_TimeVar"), dt.ToString("HH\\:mm\\:ss"));
		}
		else
		{
			// A given week ends WeeklyHuntDurationDays times week days after the start, and once
			// that end has passed an empty string is returned. Unlike the -1 case, the under-a-day
			// time is returned without the localisation wrapper.
			DateTime lEndTime = HuntStartDate.Time.AddDays(WeeklyHuntManager.Instance.WeeklyHuntDurationDays*week);
			timeLeft = lEndTime - DateTime.Now;
			
			if (timeLeft.TotalSeconds > 0)
			{
				if (timeLeft > TimeSpan.FromDays (1)) 
				{
						output = timeLeft.TotalSeconds > (24*60*60) ? LocalisationManager.Instance.GetLocalisation("Days") : LocalisationManager.Instance.GetLocalisation("Day");
						return string.Format(output, timeLeft.Days+1);
				}

				dt = DateTime.MinValue.Add(timeLeft);
				return dt.ToString("HH\\:mm\\:ss");
			}
			return String.Empty;
		}
	}

    public void EquipReward(StoreItem item)
    {
        ItemReferenceReward reward = null;
        StoreFront sf = null;
        StoreItem si = null;
        // Marks the item purchased, then handles each item-reference reward that resolves to a
        // storefront and item available to the current character. For each, it stores the item
        // name under Outfit_{character}_{storefront} and resets the character unless
        // CelebrityScoopEndFlow reports its screen active. Other reward types are skipped.
        StoreManager.Instance.MarkAsPurchased(item);

        for (var i = 0; i < item.Rewards.Length;i++ )
        {            
            if (item.Rewards[i] is ItemReferenceReward)
            {
                reward = item.Rewards[i] as ItemReferenceReward;
                sf = StoreManager.Instance.FindStoreFront(reward.StoreRef);
                si = StoreManager.Instance.FindItemFromReference(item.Rewards[i] as ItemReferenceReward);

                if (sf != null && si != null)
                {               
                    var chars = si.GetCharacters();

                    var currentChar = (eAvatar)CharacterManager.Instance.CharacterIndex;
                    for (var j = 0; j < chars.Length;j++)
                    {
                        if (currentChar == chars[j])
                        {
                            User.Instance.SetSetting(string.Format("Outfit_{0}_{1}", chars[j].ToString(), sf.Name), si.Name);
                            if (!CelebrityScoopEndFlow.Instance.IsScreenActive)
                                CharacterManager.Instance.ResetCharacter();
                        }
                    }
                }
            }
        }
    }
    
    public string GetCurrentRewardProductName()
    {
        var currentPrize = GetCurrentHuntPrize();

        // A null or empty override for the current week falls back to
        // CelebrityScoopRewardProductName.
        if (String.IsNullOrEmpty(currentPrize.m_RewardProductOverride))
        {
           return CelebrityScoopRewardProductName;
        }

        return currentPrize.m_RewardProductOverride;
    }
}
