/*
 * Eleven interaction label kinds, such as collecting, doors, chests, transport entry and exit, and
 * taking.
 */
namespace ServerDefinitions
{
    public enum InteractLabelType
    {
        Collect,
        SwitchUnitToStay,
        SwitchUnitToFollow,
        OpenDoor,
        CloseDoor,
        OpenChest,
        TransportEnter,
        TransportExit,
        ConsumerLog,
        ConsumerSnow,
        Take,
    }
}
