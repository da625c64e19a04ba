/*
 * Chooses the ad back end in Awake and starts it in Start. In the editor, one dummy component
 * serves both fullscreen and rewarded ads; elsewhere, two ironSource components do. Start
 * initialises both with the app key and requests the first interstitial. ShowFullscreenAd keeps
 * its callback until the fullscreen component sends AdsClosedCallback to this object, while
 * rewarded ads answer the caller's callback directly.
 */
using System;
using JalvoVio.Internal.Ads;
using UnityEngine;

namespace JalvoVio
{
    /// <summary>
    /// The game's entry to ads: the dummy in the editor, else ironSource, on this object.
    /// </summary>
    public class AdsManager : MonoBehaviour
    {
        private const string APP_KEY = "YOUR_IRONSOURCE_APP_KEY";

        private IAds ads;

        private IVideoAds videoAds;

        private Action onAdClosed;

        public bool IsRewardAdReady
        {
            // Reading this before Awake has run throws NullReferenceException, because videoAds is
            // only assigned there.
            get { return this.videoAds.IsReady; }
        }

        private void Awake()
        {
            if (Application.isEditor)
            {
                AdDummyImplementation dummy = base.gameObject.AddComponent<AdDummyImplementation>();
                this.ads = dummy;
                this.videoAds = dummy;
                return;
            }
            this.ads = base.gameObject.AddComponent<IronSourceObject>();
            this.videoAds = base.gameObject.AddComponent<IronSourceRewardAd>();
        }

        private void Start()
        {
            this.ads.InitSdk(APP_KEY, string.Empty);
            this.videoAds.InitializeAndRequest(APP_KEY);
            this.ads.RequestInterstitial();
        }

        public void ShowFullscreenAd(Action onClosed)
        {
            // Calling this again before the previous ad closes replaces the stored callback, so
            // only the latest one runs.
            this.onAdClosed = onClosed;
            this.ads.ShowFullscreenAd();
        }

        public void ShowRewardAd(string placement, Action<bool> onFinishCallback)
        {
            this.videoAds.ShowRewardAd(placement, onFinishCallback);
        }

        /// <summary>
        /// Sent by the fullscreen ad component on this object when its ad closes.
        /// </summary>
        private void AdsClosedCallback()
        {
            // The callback is cleared before it runs. A repeated close message then does nothing,
            // and a callback that shows another ad can store its own callback.
            Action onClosed = this.onAdClosed;
            this.onAdClosed = null;
            if (onClosed != null)
            {
                onClosed();
            }
        }
    }
}
