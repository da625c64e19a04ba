/*
 * Shows IronSource rewarded videos and delivers one true/false reward result per show to the
 * caller's callback. SDK handlers only set volatile flags, which Update turns into the Perform
 * methods, one per frame. Closing reports either at once or after a short real-time delay. A
 * resume after pause forces the close path if the SDK has not reported one. Load failures are
 * counted and logged by connectivity state.
 */
using System;
using System.Collections;
using SelbeDor.MediationTest;
using UnityEngine;

namespace JalvoVio.Internal.Ads
{
    public class IronSourceRewardAd : MonoBehaviour, IVideoAds
    {
        /// <summary>
        /// True from a show until its close is handled, whether the SDK reports the close or the
        /// resume fallback forces it.
        /// </summary>
        private bool adClosedNotInvoked = false;
        private bool isRewarded = false;

        /// <summary>
        /// Handle of the delayed LoadAd started after a close; a new one is started only while this
        /// is null.
        /// </summary>
        private Coroutine performLoadAdCor = null;

        private Action<bool> onFinishCallback = null;

        #region AdCalls
        public bool IsReady
        {
            get
            {
                return IronSource.Agent.isRewardedVideoAvailable();
            }
        }

        public void InitializeAndRequest(string id)
        {
        }

        #endregion

        #region Mono behaviour
        #region Event subscriptions

        void OnEnable()
        {
            IronSourceEvents.onRewardedVideoAdOpenedEvent += OnRewardedVideoAdOpenedEvent;
            IronSourceEvents.onRewardedVideoAdClosedEvent += OnRewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent;
            IronSourceEvents.onRewardedVideoAdRewardedEvent += OnRewardedVideoAdRewardedEvent;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent += OnRewardedVideoShowFailEvent;
        }


        void OnDisable()
        {
            IronSourceEvents.onRewardedVideoAdOpenedEvent -= OnRewardedVideoAdOpenedEvent;
            IronSourceEvents.onRewardedVideoAdClosedEvent -= OnRewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= VideoAvailabilityChangedEvent;
            IronSourceEvents.onRewardedVideoAdRewardedEvent -= OnRewardedVideoAdRewardedEvent;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent -= OnRewardedVideoShowFailEvent;
        }

        private volatile bool perform_onAdLoaded;
        private volatile bool perform_onAdFailedToLoad;

        private volatile bool perform_onAdOpening;
        private volatile bool perform_onAdStarted;
        private volatile bool perform_onAdFailedShow;

        private volatile bool perform_onAdClosed;
        private volatile bool perform_onAdRewarded;
        private volatile bool perform_onAdLeavingApplication;

        private int fetchFailedCounter = 0;
        private volatile string errorDesc = string.Empty;

        private bool lastNoInternet = true;

        /// <summary>
        /// Each availability event maps to either the loaded path or the failed-to-load path, never
        /// both.
        /// </summary>
        void VideoAvailabilityChangedEvent(bool canShowAd)
        {
            if (canShowAd)
                perform_onAdLoaded = true;
            else
                perform_onAdFailedToLoad = true;
        }

        void OnRewardedVideoShowFailEvent(IronSourceError error)
        {
            errorDesc = "Code : " + error.getCode() + "/" + error.getErrorCode() + " desc: " + error.getDescription();

            // A failed show is treated as a close too, so the caller still gets a result, which is
            // false unless a reward was recorded.
            perform_onAdClosed = true;
            perform_onAdFailedShow = true;
        }

        void OnRewardedVideoAdOpenedEvent()
        {
            perform_onAdOpening = true;
        }

        void OnRewardedVideoAdRewardedEvent(IronSourcePlacement placement)
        {
            perform_onAdRewarded = true;
        }

        void OnRewardedVideoAdClosedEvent()
        {
            perform_onAdClosed = true;
        }

        #endregion

        #region UpdateCallbacks

        private bool notified;

        /// <summary>
        /// Rewarded is checked before closed, so if both flags arrive in the same frame the reward
        /// is recorded first and the close on the next frame sees isRewarded true.
        /// </summary>
        void Update()
        {
            if (perform_onAdLoaded)
            {
                perform_onAdLoaded = false;
                PerformOnAdLoaded();
            }
            else if (perform_onAdFailedToLoad)
            {
                perform_onAdFailedToLoad = false;
                PerformOnAdFailedToLoad();
            }
            else if (perform_onAdOpening)
            {
                perform_onAdOpening = false;
                PerformOnAdOpening();
            }
            else if (perform_onAdStarted)
            {
                perform_onAdStarted = false;
                PerformOnAdStarted();
            }
            else if (perform_onAdRewarded)
            {
                perform_onAdRewarded = false;
                PerformOnAdRewarded();
            }
            else if (perform_onAdClosed)
            {
                // Cleared so the resume fallback in OnApplicationPause does not run the close path
                // a second time.
                adClosedNotInvoked = false;

                perform_onAdClosed = false;
                PerformOnAdClosed();
            }
            else if (perform_onAdLeavingApplication)
            {
                perform_onAdLeavingApplication = false;
                PerformOnAdLeavingApplication();
            }
            else if (perform_onAdFailedShow)
            {
                perform_onAdFailedShow = false;
                PerformOnAdFailedToShow();
            }
        }

        private void NotifyResult()
        {
            // Guards against a second callback when both the SDK close and the forced close run,
            // or when the immediate and delayed paths both fire.
            if (!notified)
            {
                IronSource_Rewarded.Closed.LogEvent(isRewarded ? 1 : 0);

                onFinishCallback(isRewarded);

                notified = true;
            }
        }

        private void InvokeCloseIfNeeded()
        {
            if (adClosedNotInvoked)
            {
                adClosedNotInvoked = false;
                PerformOnAdClosed();
            }
        }
        #endregion

        #region Implementation

        void LoadAd()
        {

        }

        #endregion

        #region API

        public void ShowRewardAd(string placement, Action<bool> onFinishCallback)
        {
            // If no video is available, the call does nothing and the new onFinishCallback is
            // never invoked.
            if (IsReady)
            {
                this.onFinishCallback = onFinishCallback;

                IronSource_Rewarded.ShowVideo.LogEvent(NetworkChecker.Instance.p_isConnectedToInternet ? 1 : 0);

                // Per-show state is reset before showing, so results of an earlier show cannot
                // leak into this one.
                notified = false;

                adClosedNotInvoked = true;
                isRewarded = false;

                IronSource.Agent.showRewardedVideo();
            }
        }

        private void OnApplicationPause(bool paused)
        {
            // On resume with no close handled yet, waits 1.5 s of real time and then forces the
            // close path if it is still pending.
            if (!paused && adClosedNotInvoked)
            {
                StartCoroutine(RealTimeInvoke(InvokeCloseIfNeeded, 1.5f));
            }
        }

        IEnumerator RealTimeInvoke(Action func, float duration)
        {
            float t = 0;
            // t counts the fraction of duration elapsed in unscaled time, so the wait ignores
            // Time.timeScale, including a timeScale of 0. Example: a duration of 0.8 at 60 fps
            // adds about 0.021 per frame and finishes after roughly 48 frames.
            while (t < 1)
            {
                t += Time.unscaledDeltaTime / duration;
                yield return null;
            }

            func();
        }
        #endregion
        #endregion

        #region callback implementations

        private void PerformOnAdFailedToShow()
        {
            IronSource_Rewarded.ShowFailed.LogEvent(NetworkChecker.Instance.p_isConnectedToInternet ? 1 : 0);
            Debug.Log("RewardSonic: AdFailedToShow " + errorDesc);
        }

        private void PerformOnAdLoaded()
        {
            IronSource_Rewarded.Loaded.LogEvent(NetworkChecker.Instance.p_isConnectedToInternet ? 1 : 0);
            Debug.Log("RewardSonic: OnAdLoaded");
        }


        private void PerformOnAdFailedToLoad()
        {
            // Same scheme as the interstitial: the count is capped at 20 and restarted at 1 when
            // connectivity flips, and the first online failure starts at 1 because lastNoInternet
            // begins true. The retry always waits 60 s of real time.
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
                IronSource_Rewarded.FetchFailed.LogEvent(fetchFailedCounter);
            }
            else
            {
                if (!lastNoInternet)
                {
                    fetchFailedCounter = 1;
                }

                lastNoInternet = true;

                IronSource_Rewarded.FetchFailedNoInternet.LogEvent(fetchFailedCounter);
            }

            StartCoroutine(RealTimeInvoke(LoadAd, 60f));

            Debug.Log("RewardSonic: OnAdFailedToLoad");
        }

        private void PerformOnAdOpening()
        {
            // Clears any reward flag before this video plays.
            isRewarded = false;

            Debug.Log("RewardSonic: OnAdOpening");
        }

        private void PerformOnAdStarted()
        {
            Debug.Log("RewardSonic: OnAdStarted");
        }

        private void PerformOnAdClosed()
        {
            // A reward seen before the close is reported as true at once. Otherwise NotifyResult
            // runs 0.8 s later and reports whatever isRewarded holds then, so a reward event
            // arriving just after the close still counts.
            if (isRewarded && !notified)
            {
                IronSource_Rewarded.Closed.LogEvent(isRewarded ? 1 : 0);
                onFinishCallback(true);
                notified = true;
            }
            else
            {
                StartCoroutine(RealTimeInvoke(NotifyResult, 0.8f));
            }

            Debug.Log("RewardSonic: OnAdClosed");

            if (performLoadAdCor == null)
            {
                performLoadAdCor = StartCoroutine(RealTimeInvoke(LoadAd, 2f));
            }
        }
  
        private void PerformOnAdRewarded()
        {
            isRewarded = true;
            Debug.Log("RewardSonic: OnAdRewarded");
        }


        private void PerformOnAdLeavingApplication()
        {
            Debug.Log("RewardSonic: OnAdLeavingApplication");
        }


        #endregion

    }
}
