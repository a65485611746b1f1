/*
 * Wraps the Unity Ads calls. Start schedules initialization through Actions.DelayCall with a delay
 * of 1. ShowAds, only while canShowAds is set, shows the rewarded zone if it is ready, otherwise
 * the default zone, and reports whether anything was shown.
 */
using UnityEngine;

public class AdsController : MonoBehaviour {

	public static int adsShownTime;

	public bool isTestMode;

	public bool canShowAds;

	private void Start () {
		StartCoroutine(Actions.DelayCall(() => { UnityEngine.Advertisements.Advertisement.Initialize ("YOUR_GAME_ID", isTestMode); }, 1));
	}

	/// <summary>
	/// Searches for the object tagged GameController on every call, since the component is not
	/// cached.
	/// </summary>
	public static AdsController Instance(){
		return GameObject.FindGameObjectWithTag("GameController").GetComponent<AdsController>();
	}

	/// <summary>
	/// returns true if show succeed
	/// </summary>
	public bool ShowAds(){
		if (canShowAds) {
			if(UnityEngine.Advertisements.Advertisement.isReady("rewardedVideoZone")){
				UnityEngine.Advertisements.Advertisement.Show("rewardedVideoZone");
				return true;
			}
			if(UnityEngine.Advertisements.Advertisement.isReady("defaultZone")){
				UnityEngine.Advertisements.Advertisement.Show("defaultZone");
				return true;
			}
		}
		return false;
	}
	
}
