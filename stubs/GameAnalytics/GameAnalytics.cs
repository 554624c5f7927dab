// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics): the analytics service is not rebuilt; events go nowhere.
namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void SetCustomId(string customId)
        {
        }

        public static void NewDesignEvent(string eventName)
        {
        }

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
        }
    }
}
