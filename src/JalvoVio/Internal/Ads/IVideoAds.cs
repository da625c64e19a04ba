using System;

namespace JalvoVio.Internal.Ads
{
    /// <summary>
    /// Rewarded video ads: the callback tells whether the reward was earned.
    /// </summary>
    public interface IVideoAds
    {
        bool IsReady { get; }

        void InitializeAndRequest(string id);

        void ShowRewardAd(string placement, Action<bool> onFinishCallback);
    }
}
