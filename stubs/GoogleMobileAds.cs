// Stand-in for the AdMob plug-in (GoogleMobileAds.Api): no ad service; a load succeeds at once and
// Show and Hide print what the player would see.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class InterstitialAd
    {
        string adUnitId;
        bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request)
        {
            Console.WriteLine("Ad: interstitial requested (" + adUnitId + ")");
            loaded = true;
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }
        public bool IsLoaded() { return loaded; }
        // An interstitial shows once.
        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            Console.WriteLine("Ad: interstitial shown");
        }
        public void Destroy()
        {
            loaded = false;
            Console.WriteLine("Ad: interstitial destroyed");
        }
    }

    public class BannerView
    {
        string adUnitId;
        public event EventHandler<EventArgs> OnAdLoaded;
#pragma warning disable 67 // the stand-in always loads
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
#pragma warning restore 67

        /// <summary>
        /// Size and position are ignored, since nothing is drawn; AdMob places the banner by them.
        /// </summary>
        public BannerView(string adUnitId, AdSize size, AdPosition position) { this.adUnitId = adUnitId; }
        public void LoadAd(AdRequest request)
        {
            Console.WriteLine("Ad: banner requested (" + adUnitId + ")");
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }
        public void Show() { Console.WriteLine("Ad: banner shown"); }
        public void Hide() { Console.WriteLine("Ad: banner hidden"); }
        public void Destroy() { Console.WriteLine("Ad: banner destroyed"); }
    }
}
