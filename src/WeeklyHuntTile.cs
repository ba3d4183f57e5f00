using UnityEngine;

/// <summary>
/// A week of the weekly hunt: its prize, and for a past week whether its target was met, for the current week
/// the tokens collected of the target and the time left, for a future week its target.
/// </summary>
public class WeeklyHuntTile : MonoBehaviour
{
    public UILabel m_WeekLabel;
    public UILabel m_ProgressLabel;
    public UILabel TimeLabel;
    public UISprite m_PrizeSprite;
    public UILabel m_PrizeQuantityLabel;
    public GameObject m_Tick;

    private void SetWeek(int week, string prizeImage, int prizeQuantity)
    {
        m_WeekLabel.text = week.ToString();
        m_PrizeSprite.spriteName = prizeImage;
        m_PrizeQuantityLabel.text = prizeQuantity.ToString();
    }

    public void InitAsPast(int week, bool goalComplete, string prizeImage, int prizeQuantity)
    {
        SetWeek(week, prizeImage, prizeQuantity);
        m_ProgressLabel.text = string.Empty;
        m_Tick.SetActive(goalComplete);
        TimeLabel.gameObject.SetActive(false);
    }

    public void InitAsCurrent(int week, int count, int target, string prizeImage, int prizeQuantity)
    {
        SetWeek(week, prizeImage, prizeQuantity);
        m_ProgressLabel.text = string.Format("{0}/{1}", count, target);
        m_Tick.SetActive(count >= target);
        TimeLabel.gameObject.SetActive(true);
    }

    public void InitAsFuture(int week, int target, string prizeImage, int prizeQuantity)
    {
        SetWeek(week, prizeImage, prizeQuantity);
        m_ProgressLabel.text = target.ToString();
        m_Tick.SetActive(false);
        TimeLabel.gameObject.SetActive(false);
    }
}
