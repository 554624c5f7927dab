// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics): records the events instead of sending them.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public sealed class GAEvent
    {
        public string Kind;
        public string Id;
        public float Value;
        public IDictionary<string, object> Fields;
    }

    public static class GameAnalytics
    {
        public static List<GAEvent> Events { get; } = new List<GAEvent>();

        public static string CustomId { get; private set; }

        public static void SetCustomId(string customId)
        {
            CustomId = customId;
        }

        public static void NewDesignEvent(string eventName)
        {
            Events.Add(new GAEvent { Kind = "design", Id = eventName });
        }

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Events.Add(new GAEvent
            {
                Kind = "business", Id = itemType + ":" + itemId, Value = amount,
                Fields = new Dictionary<string, object> { { "currency", currency }, { "cartType", cartType } }
            });
        }
    }
}
