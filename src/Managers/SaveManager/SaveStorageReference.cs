/*
 * Serializable holder of two strings, DisplayName and FileName, for Unity serialization.
 */
using System;

namespace Game.Managers.SaveManager {
    [Serializable]
    public class SaveStorageReference {
        public string DisplayName;
        public string FileName;
    }
}
