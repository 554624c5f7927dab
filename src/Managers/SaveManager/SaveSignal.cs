/*
 * Signal object that carries two ISaveStorage references to its handlers.
 */
using Game.Managers.SaveManager.Interfaces;

namespace Game.Managers.SaveManager {
    public class SaveSignal {
        public ISaveStorage storage1;
        public ISaveStorage storage2;
    }
}
