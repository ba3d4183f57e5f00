/*
 * Declares public callback methods for several ad services, each with an empty body, plus two
 * coroutines that only wait and then end.
 */
using UnityEngine;
using System.Collections;

public class UIAdvert : MonoBehaviour {

	void Start () {
	
	}

    public void AdColonyCallback()
    {
    }

    public void ChartboostCallback()
    {
    }

    public void FlurryBannerCallback()
    {
    }

    public void FlurryFullCallback()
    {
    }

    public void TapJoyCallback()
    {
    }

    public void VungleCallback()
    {
    }

    void AutoRequestChartboost(string reason)
    {
    }

	/// <summary>
	/// Yields one six-second wait on scaled time, then finishes with no other effect.
	/// </summary>
	IEnumerator AutoHideFlurry () {
	    yield return new WaitForSeconds (6f);
	}

	IEnumerator AutoRefreshTapjoy () {
	    yield return new WaitForSeconds (6f);
	}

}
