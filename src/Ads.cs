/*
 * Asks for or reads stored GDPR consent, initializes Appodeal for interstitial and rewarded video
 * with it, and shows ads on request. Consent is kept in PlayerPrefs under GDPR as 1 or 0. With no
 * stored value the consent panel opens, and SetGDPR saves the choice, hides the panel and
 * initializes.
 */
using UnityEngine;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

public class Ads : MonoBehaviour, IRewardedVideoAdListener {
	public UI ui;
	public OnlineRaid raid;
	public OnlineHome home;
	public GameObject gdprPanel;
	private string appID = "YOUR_APPODEAL_APP_KEY";

	void Start() {
		bool gdpr = false;
		if (PlayerPrefs.HasKey ("GDPR")) {
			if (PlayerPrefs.GetInt ("GDPR") == 1)
				gdpr = true;

			InitializeAppodeal (gdpr);
		} else {
			OpenGDPR ();
		}
	}

	public void OpenGDPR() {
		gdprPanel.SetActive (true);
	}

	/// <summary>
	/// Rewarded-video callbacks are registered only here, after initialization, so
	/// onRewardedVideoFinished can hand out rewards.
	/// </summary>
	private void InitializeAppodeal(bool gdpr) {
		Appodeal.initialize (appID, Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO, gdpr);
		Appodeal.setRewardedVideoCallbacks (this);
	}

	public void SetGDPR(bool gdpr) {
		if (gdpr) {
			PlayerPrefs.SetInt ("GDPR", 1);
		} else {
			PlayerPrefs.SetInt ("GDPR", 0);
		}
		PlayerPrefs.Save ();
		gdprPanel.SetActive (false);
		InitializeAppodeal (gdpr);
	}

	public void Privacy() {
		Application.OpenURL ("https://www.appodeal.com/privacy-policy");
	}
	
	/// <summary>
	/// Returns true only when an interstitial was ready and show was called; false means nothing
	/// was displayed.
	/// </summary>
	public bool ShowAds() {
		bool b = false;
		if (Appodeal.isLoaded (Appodeal.INTERSTITIAL)) {
			Appodeal.show (Appodeal.INTERSTITIAL);
			b = true;
		}
		return b;
	}

	public bool HaveReward() {
		if (AppodealAds.Unity.Api.Appodeal.isLoaded (AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO)) {
			return true;
		}
		else
			return false;
	}

	public bool ShowReward() {
		if (AppodealAds.Unity.Api.Appodeal.isLoaded (AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO)) {
			AppodealAds.Unity.Api.Appodeal.show (AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO);
			return true;
		} 
		else
			return false;
	}

	public void onRewardedVideoLoaded(bool isPrecache) {}

	public void onRewardedVideoFailedToLoad() {}

	public void onRewardedVideoShown() {}

	public void onRewardedVideoClosed(bool finished) {}

	/// <summary>
	/// The reward goes to the first assigned of ui, raid or home, so at most one of them receives
	/// it.
	/// </summary>
	public void onRewardedVideoFinished(double amount, string name) {
		if (ui != null) {
			ui.AwardResult ();
		} 
		else if (raid != null) {
			raid.ReloadMapComplete ();
		} 
		else if (home != null) {
			home.AwardResult ();
		}
	}

	public void onRewardedVideoExpired() {}
}
