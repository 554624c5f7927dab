/*
 * Progression states Start, Complete and Fail, coded 1 to 3; zero is undefined.
 */
namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Undefined = 0,
        Start = 1,
        Complete = 2,
        Fail = 3
    }
}
