/*
 * Platform-neutral interfaces that ad wrappers call into. Banner, interstitial and native express
 * clients share load, fail, open, close and leave-app events. They also share create, load, show
 * or hide, and destroy calls. The loader and custom template clients handle native ads.
 */
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common {
	/// <summary>
	/// Reports a loaded custom native template ad, or a load failure, after LoadAd.
	/// </summary>
	public interface IAdLoaderClient {
		event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;
		void LoadAd(AdRequest request);
	}

	public interface IBannerClient {
		event EventHandler<EventArgs> OnAdLoaded;
		event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		event EventHandler<EventArgs> OnAdOpening;
		event EventHandler<EventArgs> OnAdClosed;
		event EventHandler<EventArgs> OnAdLeavingApplication;
		/// <summary>
		/// The view is placed either by a preset AdPosition or by x, y coordinates.
		/// </summary>
		void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position);
		void CreateBannerView(string adUnitId, AdSize adSize, int x, int y);
		void LoadAd(AdRequest request);
		void ShowBannerView();
		void HideBannerView();
		void DestroyBannerView();
	}

	/// <summary>
	/// Reads a loaded template's assets by name (text, raw image bytes and the list of names), and
	/// reports clicks per asset and impressions.
	/// </summary>
	public interface ICustomNativeTemplateClient {
		string GetTemplateId();
		byte[] GetImageByteArray(string key);
		List<string> GetAvailableAssetNames();
		string GetText(string key);
		void PerformClick(string assetName);
		void RecordImpression();
	}

	public interface IInterstitialClient {
		event EventHandler<EventArgs> OnAdLoaded;
		event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		event EventHandler<EventArgs> OnAdOpening;
		event EventHandler<EventArgs> OnAdClosed;
		event EventHandler<EventArgs> OnAdLeavingApplication;
		void CreateInterstitialAd(string adUnitId);
		void LoadAd(AdRequest request);
		/// <summary>
		/// Lets a caller check readiness before ShowInterstitial.
		/// </summary>
		bool IsLoaded();
		void ShowInterstitial();
		void DestroyInterstitial();
	}

	public interface INativeExpressAdClient {
		event EventHandler<EventArgs> OnAdLoaded;
		event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		event EventHandler<EventArgs> OnAdOpening;
		event EventHandler<EventArgs> OnAdClosed;
		event EventHandler<EventArgs> OnAdLeavingApplication;
		void CreateNativeExpressAdView(string adUnitId, AdSize adSize, AdPosition position);
		void CreateNativeExpressAdView(string adUnitId, AdSize adSize, int x, int y);
		void LoadAd(AdRequest request);
		void ShowNativeExpressAdView();
		void HideNativeExpressAdView();
		void DestroyNativeExpressAdView();
	}
}
