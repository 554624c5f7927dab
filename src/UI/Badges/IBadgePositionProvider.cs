/*
 * Supplies the position at which a badge is placed.
 */
using ServerDefinitions;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace Game.UI.Badges
{
    public interface IBadgePositionProvider
    {
        Vector3 GetBadgePosition();
    }
}
