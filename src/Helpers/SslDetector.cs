using System;
using UnityEngine;

namespace Game.Helpers
{
    public static class SslDetector
    {
        // Only a web build has a page URL; anywhere else it is empty, so the connection is plain.
        public static bool IsSecureConnection()
        {
            return Application.absoluteURL.StartsWith("https:", StringComparison.OrdinalIgnoreCase);
        }
    }
}
