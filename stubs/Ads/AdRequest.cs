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
        public AdSize(int width, int height) {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }
        public int height { get; private set; }
    }

    public class CustomNativeEventArgs : EventArgs {
    }
}
