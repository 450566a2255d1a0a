// Stand-in for the mobile ads service's full-screen interstitial: a request loads at once, showing logs it, and a shown ad is used up until loaded again.
using UnityEngine;

namespace GoogleMobileAds.Api {
    public class InterstitialAd {
        readonly string adUnitId;
        bool loaded, destroyed;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request) { if (!destroyed) loaded = true; }

        public bool IsLoaded() { return loaded && !destroyed; }

        public void Show() {
            if (!IsLoaded()) return;
            loaded = false;
            Debug.Log("Interstitial ad shown: " + adUnitId);
        }

        public void Destroy() {
            destroyed = true;
            loaded = false;
        }
    }
}
