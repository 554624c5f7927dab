/*
 * Supplies the position at which an interaction label is placed.
 */
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Interfaces
{
    public interface IInteractLabelPositionProvider
    {
        Vector3 GetInteractLabelPosition();
    }
}
