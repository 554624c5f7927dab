/*
 * Input queries for gameplay and UI: movement and look directions as Vector2, plus one check per
 * action or window button. Most return a bool, but GetEquipmentButtonPressed returns an int.
 */
using UnityEngine;

namespace Game.Managers.InputManager
{
    public interface IInputManager
    {
        Vector2 GetMovementDirection();
        Vector2 GetLookDirection();
        bool IsActionPressed();
        bool IsOpenInventoryButtonWasPressed();
        bool IsCancelButtonWasPressed();
        bool IsMoveInventorySelectionBackwardButtonPressed();
        bool IsMoveInventorySelectionForwardButtonPressed();
        bool IsDropButtonWasPressed();
        bool IsInteractButtonWasPressed();
        bool IsOpenBuildingWindowButtonWasPressed();
        bool IsOpenCraftWindowButtonWasPressed();
        bool IsOpenShopWindowButtonWasPressed();
        bool IsOpenChatWindowButtonPressed();
        /// <summary>
        /// Takes a frame count that defaults to 1 when omitted.
        /// </summary>
        void EatPointerEvent(int frameCount = 1);
        bool GetInventoryHalfModifier();
        bool IsOpenTeamWindowButtonPressed();
        int GetEquipmentButtonPressed();
        bool IsZoomOutButtonPressed();
        bool IsZoomInButtonPressed();
        bool IsOpenMapWindowButtonPressed();
        bool GetControlKeyIsPressed();
        bool IsClicked();
    }
}
