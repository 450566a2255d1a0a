// Stand-in for the mobile ads service's request, ad sizes and native ad event data: plain values, no network.
using System;

namespace GoogleMobileAds.Api {
    public class AdRequest {
        AdRequest() { }

        public class Builder {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdSize {
        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize MediumRectangle = new AdSize(300, 250);
        public static readonly AdSize IABBanner = new AdSize(468, 60);
        public static readonly AdSize Leaderboard = new AdSize(728, 90);

        public AdSize(int width, int height) {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }
        public int height { get; private set; }
    }

    public class CustomNativeEventArgs : EventArgs {
        public object nativeAd { get; set; }
    }
}
