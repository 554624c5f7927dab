/*
 * Carries a single float stamina value.
 */
namespace Game.Managers.StaminaManager
{
    public struct StaminaUpdatedSignal
    {
        public float Value;
    }
}
