/*
 * Ten top-level game states, from Empty through loading, menu, gameplay, game over and
 * disconnection to Terminate.
 */
namespace Game.Managers.GameManager
{
    public enum GameState
    {
        Empty,
        LoadingAddressables,
        Connection,
        Menu,
        LevelLoading,
        Spectating,
        Gameplay,
        GameOver,
        Disconnected,
        Terminate
    }
}
