/*
 * Refreshes a flash sale popup's label every frame while the screen is active, showing the time
 * left until _targetTime.
 */
using UnityEngine;

public class FlashSalePopup : SalePopupBase<FlashSalePopup> {
	[Header ("Flash Sale Variables")]
	public UILabel TimeLeft;

	protected override string m_ScreenName { get { return "FlashSale"; } }

	public override void Update() {
		if (!IsScreenActive)
			return;
		base.Update ();
		TimeLeft.text = GetTimeRemainString ();
	}

	public string GetTimeRemainString() {
		// Becomes negative once _targetTime has passed.
		System.TimeSpan timeRemain = _targetTime - FuzzNetTime.UtcNow;
		return timeRemain.ToReadableString ();
	}


}
