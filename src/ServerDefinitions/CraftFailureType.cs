/*
 * Crafting failure kinds: level, resources, wrong type, or None.
 */
namespace ServerDefinitions
{
    public enum CraftFailureType
    {
        Level,
        Resources,
        WrongType,
        None
    }
}
