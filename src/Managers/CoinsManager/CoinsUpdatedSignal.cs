/*
 * Signal payload holding the new coin balance and the balance before it.
 */
namespace Game.Managers.CoinsManager
{
    public class CoinsUpdatedSignal
    {
        public int Coins;
        public int PreviousCoins;
    }
}
