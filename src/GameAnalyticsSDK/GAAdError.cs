/*
 * Ad failure reasons with fixed integer codes; zero is reserved for Undefined.
 */
namespace GameAnalyticsSDK
{
    public enum GAAdError
    {
        Undefined = 0,
        Unknown = 1,
        Offline = 2,
        NoFill = 3,
        InternalError = 4,
        InvalidRequest = 5,
        UnableToPrecache = 6
    }
}
