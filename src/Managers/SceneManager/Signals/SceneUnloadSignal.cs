/*
 * Empty signal, fired by CommandStateUnload before the new scene loads.
 */
namespace Game.Managers.SceneManager.Signals {
    public class SceneUnloadSignal { }
}
