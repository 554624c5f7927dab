/*
 * Manages named save storages. Callers create one by display name, optionally giving a file name,
 * then remove or activate one by file name. They can list references, reach the active storage and
 * a separate common storage, and call Save.
 */
using UnityEngine;

namespace Game.Managers.SaveManager.Interfaces
{
    public interface ISaveManager
    {
        SaveStorageReference CreateStorage(string displayName);

        SaveStorageReference CreateStorage(string displayName, string fileName);

        void RemoveStorage(string fileName);

        void SetActiveStorage(string fileName);

        SaveStorageReference[] GetAvailableStorageReferences();

        ISaveStorage GetActiveStorage();

        SaveStorageReference GetActiveStorageReference();
        
        ISaveStorage GetCommonStorage();
        
        void Save();
    }
}
