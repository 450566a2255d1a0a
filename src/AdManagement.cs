/*
 * Loads one interstitial ad at startup and shows it on death only if loading has finished;
 * Initialize must run before OnDeathAd.
 */
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;

public class AdManagement
{
    static InterstitialAd adOnDeath;

    public AdManagement()
    {
    }

    public static void Initialize(){
		string adUnitIdDeath = "YOUR_AD_UNIT_ID";
		adOnDeath = new InterstitialAd(adUnitIdDeath);
		AdRequest request = new AdRequest.Builder().Build();
		adOnDeath.LoadAd(request);
	}

	public static void OnDeathAd(){
		if (adOnDeath.IsLoaded()){
			adOnDeath.Show();
		}
	}
}
