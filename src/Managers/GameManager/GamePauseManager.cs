/*
 * Holds one pause flag that game states set and other code reads through IsPaused.
 */
namespace Game.Managers.GameManager
{
    public class GamePauseManager
    {
        public bool GamePaused { get; set; }

        public bool IsPaused()
        {
            return GamePaused;
        }
    }
}
