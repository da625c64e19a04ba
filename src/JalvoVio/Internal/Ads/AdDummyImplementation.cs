/*
 * Stands in for the ad SDKs without any network calls: interstitials always count as loaded and
 * report closing half a second after being shown, and rewarded ads return a random result. After
 * each rewarded show, readiness is redrawn at random. A once-per-second coroutine restores
 * readiness once it has been false for over a minute.
 */
using System;
using System.Collections;
using UnityEngine;

namespace JalvoVio.Internal.Ads
{
    public class AdDummyImplementation : MonoBehaviour, IAds, IVideoAds
    {
        bool rewardAdReady = true;
        DateTime lastTimeRewardAdReadySet = DateTime.Now;

        void Awake()
        {
            SetRewardAdReady(true);

            StartCoroutine(SimulateRewardedAdLoading());
        }

        void IAds.SetConsent(bool isConsentGiven)
        {

        }

        IEnumerator SimulateRewardedAdLoading()
        {
            while (true)
            {
                yield return new WaitForSeconds(1);

                if (!rewardAdReady)
                {
                    // Measured from the moment readiness was last set, so if readiness was turned
                    // off at 0 s, the first check past 60 s, around 61 s, turns it back on.
                    if ((DateTime.Now - lastTimeRewardAdReadySet).TotalMinutes > 1)
                    {
                        SetRewardAdReady(true);
                    }
                }
            }
        }

        private void SetRewardAdReady(bool value)
        {
            rewardAdReady = value;
            lastTimeRewardAdReadySet = DateTime.Now;
        }

        #region Rewarded ads

        bool IVideoAds.IsReady { get { return rewardAdReady; } }

        void IVideoAds.InitializeAndRequest(string id)
        {

        }

        void IVideoAds.ShowRewardAd(string placement, Action<bool> onFinishCallback)
        {
            // The reward result comes from CommonMethods.RandomBool(0.75f), and the callback runs
            // synchronously inside this call.
            bool answer = CommonMethods.RandomBool(0.75f);

            onFinishCallback(answer);

            SetRewardAdReady(CommonMethods.RandomBool(0.75f));
        }

        #endregion

        #region Fullscreen and Banner ads

        void IAds.InitSdk(string intersistialId, string bannerId)
        {

        }

        bool IAds.IsFullScreenAdLoaded() { return true; }

        bool IAds.IsBannerLoaded() { return true; }

        void IAds.ShowFullscreenAd()
        {
            // Invoke finds the method by name, so renaming InvokeAdsClosedCallback would silently
            // stop the close notification sent through SendMessage.
            Invoke("InvokeAdsClosedCallback", 0.5f);
        }

        void InvokeAdsClosedCallback()
        {
            SendMessage("AdsClosedCallback");
        }

        void IAds.ShowBannerAd()
        {
        }

        void IAds.HideBannerAd()
        {
        }

        void IAds.RequestInterstitial()
        {

        }

        void IAds.RequestBanner()
        {

        }

        #endregion
    }
}
