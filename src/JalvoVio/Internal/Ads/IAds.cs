namespace JalvoVio.Internal.Ads
{
    /// <summary>
    /// Fullscreen and banner ads. A fullscreen ad's close is sent as AdsClosedCallback to its object.
    /// </summary>
    public interface IAds
    {
        void SetConsent(bool isConsentGiven);

        void InitSdk(string intersistialId, string bannerId);

        bool IsFullScreenAdLoaded();

        bool IsBannerLoaded();

        void ShowFullscreenAd();

        void ShowBannerAd();

        void HideBannerAd();

        void RequestInterstitial();

        void RequestBanner();
    }
}
