namespace ServerDefinitions
{
    // The code names no zone; the BUILD configuration file names these ("require_zone_tags").
    public enum Tag
    {
        Forest,
        Snow,
        Desert
    }
}
