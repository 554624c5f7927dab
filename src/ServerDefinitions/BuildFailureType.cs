/*
 * Kinds of build failure, with None also listed among them.
 */
namespace ServerDefinitions
{
    public enum BuildFailureType
    {
        Level,
        Limit,
        Place,
        Position,
        Resources,
        WrongType,
        None,
        Auth,
        Zone
    }
}
