/*
 * Scene loading step exposing Start, Tick and an IsComplete check for polling.
 */
namespace Game.Managers.SceneManager.States
{
    public interface ISceneLoaderCommandState
    {
        void Start();
        bool IsComplete();
        void Tick();
    }
}
