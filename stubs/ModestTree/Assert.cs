// Replaces Zenject's ModestTree.Assert: failed checks throw a ZenjectException.
using Zenject;

namespace ModestTree
{
    public static class Assert
    {
        public static void That(bool condition)
        {
            if (!condition)
            {
                throw CreateException("condition failed");
            }
        }

        public static void IsNotNull(object value)
        {
            if (value == null)
            {
                throw CreateException("found null when a value was expected");
            }
        }

        public static ZenjectException CreateException(string message) => new ZenjectException("Assert hit! " + message);
    }
}
