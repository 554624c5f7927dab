/*
 * Signal payload holding the game state before and after a transition.
 */
namespace Game.Managers.GameManager.Signals {
    public class GameStateChangedSignal {
        public GameState CurrentGameState;
        public GameState PreviousGameState;
    }
}
