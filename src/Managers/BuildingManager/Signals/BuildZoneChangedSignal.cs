namespace Game.Managers.BuildingManager
{
    /// <summary>
    /// Payload-free: fired when the build zone tags replicate. Listeners ask BuildZoneSensor.
    /// </summary>
    public class BuildZoneChangedSignal
    {
    }
}
