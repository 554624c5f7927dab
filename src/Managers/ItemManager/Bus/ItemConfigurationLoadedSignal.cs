namespace Game.Managers.ItemManager.Bus
{
    /// <summary>
    /// Fired after the item definitions have been fully rebuilt.
    /// </summary>
    public class ItemConfigurationLoadedSignal
    {
    }
}
