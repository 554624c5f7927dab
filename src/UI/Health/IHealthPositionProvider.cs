/*
 * Supplies the position at which a health display is placed.
 */
using ServerDefinitions;
using UnityEngine;
using Zenject;

namespace Game.UI.Health
{
    public interface IHealthPositionProvider
    {
        UnityEngine.Vector3 GetHealthPosition();
    }
}
