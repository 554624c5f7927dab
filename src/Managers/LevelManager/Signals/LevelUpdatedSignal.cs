namespace Game.Managers.LevelManager.Signals
{
    /// <summary>
    /// Fired with the local player's new level.
    /// </summary>
    public class LevelUpdatedSignal
    {
        public int Level;
    }
}
