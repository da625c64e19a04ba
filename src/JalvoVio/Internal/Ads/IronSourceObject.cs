/*
 * Runs IronSource interstitials and turns SDK callbacks into logged events and a close
 * notification for other components. Handlers attached in OnEnable only raise volatile flags;
 * Update consumes at most one flag per frame in a fixed priority order, so the handlers do no
 * Unity work themselves. Failed loads are retried after a delay that depends on a capped failure
 * count, which restarts whenever connectivity changes. InitSdk must run first, since it creates
 * the IronSourceEvents component and initialises the SDK.
 */
using SelbeDor.MediationTest;
using UnityEngine;

namespace JalvoVio.Internal.Ads
{
    public class IronSourceObject : MonoBehaviour, IAds
    {
        /// <summary>
        /// Set by the SDK event handlers and cleared in Update; volatile so a write from whichever
        /// thread raises a handler is seen by Update.
        /// </summary>
        private volatile bool performClose;
        private volatile bool performFetchFailed;
        private volatile bool performClick;
        private volatile bool performShow;
        private volatile bool performFetchSuccess;
        private volatile bool performShowFailed;

        /// <summary>
        /// Counts consecutive load failures within the current connectivity state, capped at 20 and
        /// restarted at 1 when the online/offline state flips.
        /// </summary>
        private int fetchFailedCounter = 0;
        private volatile string errorDesc = string.Empty;

        /// <summary>
        /// Starts true, so the first online failure resets the count to 1.
        /// </summary>
        private bool lastNoInternet = true;

        public void InitSdk(string id, string bannerId)
        {
            new GameObject().AddComponent<IronSourceEvents>();

            // Consent is granted before init; SetConsent can change it later.
            IronSource.Agent.setConsent(true);

            IronSource.Agent.init(id,
                IronSourceAdUnits.REWARDED_VIDEO,
                IronSourceAdUnits.INTERSTITIAL);

            // Only debug builds validate the mediation integration, 4 seconds after init, through
            // a name-based Invoke.
            if (Debug.isDebugBuild)
            {
                Invoke("TestMediation", 4f);
            }
        }

        void TestMediation()
        {
            IronSource.Agent.validateIntegration();
        }

        #region Mono behaviour

        #region Event subscriptions

        void OnEnable()
        {
            IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
            IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
            IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
            IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
            IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
            IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
            IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
        }


        void OnDisable()
        {
            IronSourceEvents.onInterstitialAdReadyEvent -= InterstitialAdReadyEvent;
            IronSourceEvents.onInterstitialAdLoadFailedEvent -= InterstitialAdLoadFailedEvent;
            IronSourceEvents.onInterstitialAdShowSucceededEvent -= InterstitialAdShowSucceededEvent;
            IronSourceEvents.onInterstitialAdShowFailedEvent -= InterstitialAdShowFailedEvent;
            IronSourceEvents.onInterstitialAdClickedEvent -= InterstitialAdClickedEvent;
            IronSourceEvents.onInterstitialAdOpenedEvent -= InterstitialAdOpenedEvent;
            IronSourceEvents.onInterstitialAdClosedEvent -= InterstitialAdClosedEvent;
        }

        /// <summary>
        /// Only records the failure; logging and the retry are deferred to Update.
        /// </summary>
        void InterstitialAdLoadFailedEvent(IronSourceError error)
        {
            performFetchFailed = true;
            errorDesc = "Code : " + error.getCode() + "/" + error.getErrorCode() + " desc: " + error.getDescription();
            Debug.Log("SuperSonic:LoadFailed " + errorDesc);
        }

        void InterstitialAdShowSucceededEvent()
        {
            performShow = true;
            Debug.Log("SuperSonic:Show");
        }
        void InterstitialAdShowFailedEvent(IronSourceError error)
        {
            // A failed show also counts as a close, so listeners waiting for AdsClosedCallback are
            // released. Update handles the close first and the show-failed log on a later frame.
            performClose = true;
            performShowFailed = true;

            Debug.Log("SuperSonic:FailedShow " + error.getDescription() + "::" + error.getCode());
        }

        void InterstitialAdClickedEvent()
        {
            performClick = true;
            Debug.Log("SuperSonic:AdClicked");
        }

        void InterstitialAdClosedEvent()
        {
            performClose = true;
            Debug.Log("SuperSonic:Close");
        }

        void InterstitialAdReadyEvent()
        {
            performFetchSuccess = true;
            Debug.Log("SuperSonic:Fetched");
        }

        void InterstitialAdOpenedEvent()
        {
        }

        void OnApplicationPause(bool isPaused)
        {
            IronSource.Agent.onApplicationPause(isPaused);
        }

        #endregion

        void Update()
        {
            // One branch runs per frame; a flag that is set while an earlier branch is being
            // handled waits for a later frame rather than being lost.
            if (performClose)
            {
                performClose = false;

                IronSource_Interstitial.Closed.LogEvent();

                // SendMessage reaches every component on this GameObject that has an
                // AdsClosedCallback method.
                SendMessage("AdsClosedCallback");
            }
            else if (performFetchFailed)
            {
                if (fetchFailedCounter < 20)
                {
                    fetchFailedCounter++;
                }

                if (NetworkChecker.Instance.p_isConnectedToInternet)
                {
                    if (lastNoInternet)
                    {
                        fetchFailedCounter = 1;
                    }

                    lastNoInternet = false;
                    IronSource_Interstitial.FetchFailed.LogEvent(fetchFailedCounter);
                }
                else
                {
                    if (!lastNoInternet)
                    {
                        fetchFailedCounter = 1;
                    }

                    lastNoInternet = true;

                    IronSource_Interstitial.FetchFailedNoInternet.LogEvent(fetchFailedCounter);
                }

                // Example: online failures 1 to 4 retry after 10 s, the fifth and later wait 60 s,
                // and any offline failure waits 60 s. Going offline after online failures resets
                // the count to 1, and so does coming back online.
                Invoke("RequestInterstitial", NetworkChecker.Instance.p_isConnectedToInternet && fetchFailedCounter < 5 ? 10f : 60f);
                performFetchFailed = false;
            }
            else if (performClick)
            {
                IronSource_Interstitial.Clicked.LogEvent();
                performClick = false;
            }
            else if (performFetchSuccess)
            {
                IronSource_Interstitial.Fetched.LogEvent();
                performFetchSuccess = false;
            }
            else if (performShow)
            {
                // A successful show needs no action here; the flag is only cleared.
                performShow = false;
            }
            else if (performShowFailed)
            {
                IronSource_Interstitial.ShowAdFailed.LogEvent();
                performShowFailed = false;
            }
        }
        #endregion

        public void SetConsent(bool isConsentGiven)
        {
            IronSource.Agent.setConsent(isConsentGiven);
        }

        #region FullscreenAds

        public bool IsFullScreenAdLoaded()
        {
            // Readiness is read straight from the SDK, not from the fetch flags.
            return IronSource.Agent.isInterstitialReady();
        }

        public void ShowFullscreenAd()
        {
            IronSource_Interstitial.ShowAd.LogEvent();
            IronSource.Agent.showInterstitial();
        }

        public void RequestInterstitial()
        {
            IronSource.Agent.loadInterstitial();
        }
        #endregion

        #region Banners
        public bool IsBannerLoaded() { return false; }

        public void ShowBannerAd()
        {
        }

        public void HideBannerAd()
        {

        }

        public void RequestBanner()
        {
        }

        #endregion
    }
}
