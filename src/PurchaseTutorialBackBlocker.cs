/*
 * Turns the game's back button off while this object is enabled and back on when it is disabled.
 */
using UnityEngine;

public class PurchaseTutorialBackBlocker : MonoBehaviour
{
	private void OnEnable()
	{
		GameController.Instance.BackButtonEnabled = false;
	}

	private void OnDisable()
	{
		GameController.Instance.BackButtonEnabled = true;
	}
}
