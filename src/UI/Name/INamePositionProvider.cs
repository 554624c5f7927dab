/*
 * Supplies the position at which a name label is placed.
 */
using ServerDefinitions;
using UnityEngine;
using Zenject;

namespace Game.UI.Name
{
    public interface INamePositionProvider
    {
        UnityEngine.Vector3 GetNamePosition();
    }
}
