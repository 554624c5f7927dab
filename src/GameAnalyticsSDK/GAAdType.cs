/*
 * Ad formats with fixed integer codes; zero is reserved for Undefined.
 */
namespace GameAnalyticsSDK
{
    public enum GAAdType
    {
        Undefined = 0,
        Video = 1,
        RewardedVideo = 2,
        Playable = 3,
        Interstitial = 4,
        OfferWall = 5,
        Banner = 6
    }
}
