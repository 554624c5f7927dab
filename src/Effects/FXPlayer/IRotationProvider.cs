/*
 * Exposes one method that supplies a rotation as a Quaternion whenever asked.
 */
using UnityEngine;

namespace Game.Effects.FXPlayer
{
    public interface IRotationProvider
    {
        Quaternion GetRotation();
    }
}
