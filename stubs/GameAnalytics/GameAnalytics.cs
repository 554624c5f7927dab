// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics): the analytics service is not rebuilt; each call
// is printed in one line and goes no further.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void SetCustomId(string customId)
        {
            Debug.Log($"[Analytics] custom id {customId}");
        }

        public static void NewDesignEvent(string eventName)
        {
            Debug.Log($"[Analytics] design {eventName}");
        }

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Debug.Log($"[Analytics] business {currency} {amount} {itemType} {itemId} {cartType}");
        }
    }
}
