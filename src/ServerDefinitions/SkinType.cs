namespace ServerDefinitions
{
    // The code names no skin; the SKIN configuration file names these ("ty").
    public enum SkinType
    {
        Default,
        Knight,
        Viking
    }
}
