namespace Game.Managers.TeamManager
{
    /// <summary>
    /// Payload-free signal. Listeners read the points back from TeamNavigationManager.
    /// </summary>
    public class TeamNavigationUpdateSignal
    {
    }
}
