namespace Game.Managers.GameManager.States
{
    /// <summary>
    /// Payload-free: fired by the respawn window's button, recorded by GameOverState.
    /// </summary>
    public class RespawnButtonWasPressed
    {
    }
}
