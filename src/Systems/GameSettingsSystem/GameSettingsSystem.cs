/*
 * Exposes the skin colour array, which is field-injected by the id SkinColors.
 */
using ServerDefinitions;
using UnityEngine;
using Zenject;

namespace Game.Systems.GameSettingsSystem
{
    public class GameSettingsSystem
    {
        [Inject(Id = "SkinColors")] public Color[] SkinColors;
    }
}
