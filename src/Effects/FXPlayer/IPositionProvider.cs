/*
 * Exposes one method that supplies a position as a Vector3 whenever asked.
 */
using UnityEngine;

namespace Game.Effects.FXPlayer
{
    public interface IPositionProvider
    {
        Vector3 GetPosition();
    }
}
