/*
 * Two resource flow directions, Source and Sink, coded 1 and 2; zero is undefined.
 */
namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Undefined = 0,
        Source = 1,
        Sink = 2
    }
}
