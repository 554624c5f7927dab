/*
 * Holds a version string that is fixed at construction and exposed read-only.
 */
using ServerDefinitions;
using Zenject;

namespace Game.Managers.VersionManager
{
    public class VersionManager
    {
        public readonly string Version;

        public VersionManager(string version)
        {
            Version = version;
        }
    }
}
