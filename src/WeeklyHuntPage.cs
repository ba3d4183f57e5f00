/*
 * Shows the weekly hunt screen: one tile per week, a countdown on the current week's tile, and a
 * footer that offers the grand-prize outfit for sale, shows overall progress, or shows the outfit
 * as won. OnEnable builds the tiles once from a template and then calls SetupMenu, which fills
 * each tile from the hunt manager and picks the footer state. PurchaseProduct either equips the
 * reward directly when the hunt is complete or starts a store purchase. That purchase's completion
 * reaches ActOnPurchaseComplete, which equips, logs, rebuilds the screen and drops its event
 * handlers. Update refreshes the countdown each frame.
 */
using UnityEngine;
using System.Collections.Generic;
using FuzzNetClient.Store.Core;
using FuzzNetClient.HugoTrollRace2.StoreItems;

public class WeeklyHuntPage : UIScreen
{
	[Header ("-= Tile Group =-")]
	[SerializeField] private UIGrid			m_TileGrid;
	[SerializeField] private GameObject		m_TileTemplate;

	[Header ("-= UI Elements =-")]
	public UILabel m_TitleLabel;
	public ClippedProgressBar m_overallProgressBar;
	public UILabel m_overallProgressText;
	public GameObject outiftAvailable;
	public GameObject huntInProgress;
	public GameObject huntComplete;

	[SerializeField] [Header ("-= Footer Buttons =-")]
	private GameObject m_OutfitWonCollect;
	[SerializeField] private GameObject m_OutfitWonPrizes;

	[SerializeField] [Header ("-= Footer Labels =-")]
	private UILabel m_AvailableLabel;
	[SerializeField] private UILabel m_CompleteLabel;

	/// <summary>
	/// Taken from the current week's tile in SetupMenu; it stays null when no week matches.
	/// </summary>
	private UILabel _timeRemainingLabel;
	private int _week;
	/// <summary>
	/// Reward product looked up in SetupMenu and read by the price labels and the purchased check.
	/// </summary>
	private StoreItem _storeItem;

	public PriceRewardLabel[] m_price = new PriceRewardLabel[2];

	private void OnEnable()
	{
		// Tiles are built only when the grid is empty, so re-enabling reuses them; SetupMenu finds
		// them by the names Week_1 to Week_N given here.
		if (m_TileGrid.transform.childCount == 0)
		{
			for (int i = 0; i < WeeklyHuntManager.kMaxWeeks; i++)
			{
				GameObject tile = (GameObject)Instantiate(m_TileTemplate);
				tile.name = "Week_" + (i + 1);
				Generic.ObjectAttach(tile.transform, m_TileGrid.transform);
			}

			m_TileGrid.Reposition();
		}

		SetupMenu();
	}

	private void OnDisable()
	{
	    WeeklyHuntManager.Instance.MenuActive = false;
    }

	public void HideMenu()
	{
		UI.Instance.DisplayPanel("WeeklyHunt", false);
		// Leaving this screen makes the back button exit the application.
		GameController.Instance.BackButtonFN = UI.Instance.ExitApplicationCallback;
	}

	internal void SetupMenu()
	{
		_week = WeeklyHuntManager.Instance.GetCurrentWeek();

		m_TitleLabel.text = string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.WeeklyHuntTitle_City.ToString()), 
			LocalisationManager.Instance.GetLocalisation(LocalisationEnum.CurrentCity.ToString()));

		for (int i=1;i<=WeeklyHuntManager.kMaxWeeks;i++)
		{
			Transform child = Transform_FindInChildren.FindInChildren(transform, "Week_" + i);
			WeeklyHuntTile tile = child.GetComponent<WeeklyHuntTile>();

			// The counter is read with a zero-based index, while target, prize image and quantity
			// take the one-based week number.
			int huntCount = WeeklyHuntManager.Instance.GetCounter(i-1);
			int target = WeeklyHuntManager.Instance.GetTarget(i);
			bool isgoalComplete = (huntCount >= target);
			string prizeImage = WeeklyHuntManager.Instance.GetPrizeImage(i);
			int prizeQty	= WeeklyHuntManager.Instance.GetPrizeQuantity(i);

			// Earlier weeks show as past with whether their goal was met, the current week shows
			// live progress, and later weeks show only their target.
			if (i < _week)
			{
				tile.InitAsPast(i, isgoalComplete, prizeImage, prizeQty);
			}
			else if (i == _week)
			{
				tile.InitAsCurrent(i, huntCount, target, prizeImage, prizeQty);
				_timeRemainingLabel = tile.TimeLabel;
			}
			else
			{
				tile.InitAsFuture (i, target, prizeImage, prizeQty);
			}
		}

		m_AvailableLabel.text = string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.CollectMore_Board), 
		                                      LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Skateboard10));
		m_CompleteLabel.text = string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Generic_Unlock), 
		                                     LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Skateboard10));

		_storeItem = StoreManager.Instance.FindItemName(WeeklyHuntManager.Instance.CelebrityScoopRewardProductCategory, WeeklyHuntManager.Instance.GetCurrentRewardProductName());

		// The footer is chosen in this order: if already bought, show the outfit; if the week is
		// outside 1 to kMaxWeeks, show the finished hunt with its price; if the hunt is unfinished
		// and can still be upsold, show progress and price; otherwise show the outfit.
		if (User.Instance.CheckPurchase(_storeItem.ItemId))
		{
			_ShowOutfitAvailable();
		}
		else if (_week > WeeklyHuntManager.kMaxWeeks || _week <= 0)
		{
			SetPriceOnStar();

			huntComplete.SetActive(true);
			huntInProgress.SetActive(false);
			outiftAvailable.SetActive(false);
		}
		else if (!WeeklyHuntManager.Instance.IsOverallComplete() && WeeklyHuntManager.Instance.CanUpsellReward())
		{
			int value = 0;

			User.Instance.GetSetting("HuntOverall", out value);
			
			// The bar is first set to zero. Then, for example, a stored count of 30 against 100
			// tokens fills it to 0.3 and the text shows "30/100".
			m_overallProgressBar.SetValue(0f, 0f);
			m_overallProgressBar.SetValue(value / (float)WeeklyHuntManager.Instance.WeeklyHuntGrandPrizeTokenQuantity, 1.5f);
			m_overallProgressText.text = string.Format("{0}/{1}", value, WeeklyHuntManager.Instance.WeeklyHuntGrandPrizeTokenQuantity);
			
			SetPriceOnStar();
			
			huntComplete.SetActive(false);
			huntInProgress.SetActive(true);
			outiftAvailable.SetActive(false);
		}
		else
		{
			_ShowOutfitAvailable();
		}
	}

	void _ShowOutfitAvailable()
	{
		huntComplete.SetActive(false);
		huntInProgress.SetActive(false);
		outiftAvailable.SetActive(true);

		// The outfit state hides every price label.
		for (int i = 0; i < m_price.Length; ++i)
		{
			m_price[i].gameObject.SetActive(false);
		}

		// The collect button shows while the overall prize is waiting to be awarded, and the
		// prizes button shows otherwise; both must be assigned.
		if (m_OutfitWonCollect != null && m_OutfitWonPrizes != null)
		{
			if (WeeklyHuntManager.Instance.WaitingToAwardOverallPrize)
			{
				m_OutfitWonCollect.SetActive(true);
				m_OutfitWonPrizes.SetActive(false);
			}
			else
			{
				m_OutfitWonCollect.SetActive(false);
				m_OutfitWonPrizes.SetActive(true);
			}
		}
	}

	private void SetPriceOnStar()
	{
		Debug.Log("Scoop Reward: " + _storeItem.Name);

		if (m_price != null)
		{
			for (int i = 0; i < m_price.Length; ++i)
			{
				m_price[i].SetFromItem(_storeItem);
			}
		}
	}

	public void Update()
	{
		// There is no countdown once the week is past the last one.
		if (_week > WeeklyHuntManager.kMaxWeeks) return;

		if (_timeRemainingLabel != null)
		{
			_timeRemainingLabel.text = string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Missions_Left.ToString()), 
				                                   WeeklyHuntManager.Instance.GetTimeLeftAsString(_week));
		}
	}

	public void PurchaseProduct()
	{
		Debug.Log("PurchaseProduct");

		// With the hunt fully complete, the reward is equipped without any purchase.
		if (WeeklyHuntManager.Instance.IsOverallComplete())
		{
			WeeklyHuntManager.Instance.EquipReward(WeeklyHuntManager.Instance.RewardProduct);

			MetricsManager.LogEventWithParameters("CelebrityScoopUpsellUnlocked",
			                                      new Dictionary<string,string>
			                                      {
				                                      { "ProductName", WeeklyHuntManager.Instance.RewardProduct.Name },
				                                      { "Type", "Unlocked" }
			                                      }, false);
		}
		else
		{
			// watchOut for pressing BACK
			UI.Instance.OnWaitBackButtonPressed -= cancelButtonCallback;
			// Removing each handler before adding it keeps exactly one subscription across
			// repeated presses.
			UI.Instance.OnWaitBackButtonPressed += cancelButtonCallback;
			StoreManager.Instance.PurchaseComplete -= Instance_PurchaseComplete;
			StoreManager.Instance.PurchaseComplete += Instance_PurchaseComplete;
			
			// A true result is handled here at once; otherwise the PurchaseComplete event delivers
			// the item later.
			if (StoreManager.Instance.Purchase(WeeklyHuntManager.Instance.RewardProduct, PurchaseProduct))
			{
				ActOnPurchaseComplete(WeeklyHuntManager.Instance.RewardProduct);
			}
		}
	}

	void Instance_PurchaseComplete (object sender, StoreItem lItem)
	{
		ActOnPurchaseComplete(lItem);
	}

	void ActOnPurchaseComplete(StoreItem lItem)
	{
		// Completions for any other item are ignored and leave the handlers subscribed.
		if (WeeklyHuntManager.Instance.RewardProduct.ItemId != lItem.ItemId)
		{
			return;
		}

		WeeklyHuntManager.Instance.EquipReward(lItem);
		UI.Instance.FrontendCharacterUpdate();
		
		MetricsManager.LogEventWithParameters("CelebrityScoopUpsellUnlocked",
		                                      new Dictionary<string,string>
		                                      {
				                                      { "ProductName", WeeklyHuntManager.Instance.RewardProduct.Name },
				                                      { "Type", "Purchased" }
		                                      }, false);
		
		Debug.Log("Instance_PurchaseComplete");
		// Rebuilds the tiles and footer from the updated manager and user state.
		SetupMenu();

		StoreManager.Instance.PurchaseComplete -= Instance_PurchaseComplete;
		UI.Instance.OnWaitBackButtonPressed    -= cancelButtonCallback;

		if (m_OutfitWonCollect != null && m_OutfitWonPrizes != null)
		{
			if (WeeklyHuntManager.Instance.WaitingToAwardOverallPrize)
			{
				m_OutfitWonCollect.SetActive(true);
				m_OutfitWonPrizes.SetActive(false);
			}
			else
			{
				m_OutfitWonCollect.SetActive(false);
				m_OutfitWonPrizes.SetActive(true);
			}
		}
	}

	void cancelButtonCallback()
	{
		Debug.Log("cancelButtonCallback");
		
		UI.Instance.DisplayWaitPanelWithCancelButton(false);
		// Hides the wait panel and stops listening for back; the purchase-complete handler stays
		// subscribed.
		UI.Instance.OnWaitBackButtonPressed -= cancelButtonCallback;
	}

	public void OpenPrizes()
	{
		CelebrityScoopUpsellPopup.Instance.ShowMenu();
	}
}
