// Stand-in for Google Mobile Ads: ads load and show at once on this machine, with no network and no ad served.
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
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { TopRight }

    public class InterstitialAd
    {
        public bool loaded, shown;

        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) { loaded = true; }
        public bool IsLoaded() { return loaded; }
        public void Show() { shown = true; }
        public void Destroy() { loaded = false; }
    }

    public class BannerView
    {
        public readonly AdPosition position;
        public bool loaded, visible;

        public BannerView(string adUnitId, AdSize size, AdPosition position) { this.position = position; }
        public void LoadAd(AdRequest request) { loaded = true; }
        public void Show() { visible = true; }
        public void Destroy() { loaded = visible = false; }
    }
}

namespace GoogleMobileAds { }
