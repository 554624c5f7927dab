/*
 * Holds two strings, Url and ThumbnailUrl, with no behavior.
 */
namespace Game.Managers.CustomServerSettingsManager
{
    public struct FeaturedYoutuber
    {
        public string Url;
        public string ThumbnailUrl;
    }
}
