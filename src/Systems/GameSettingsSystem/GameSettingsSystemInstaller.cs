/*
 * Editor asset that holds the skin colours. It binds that array under the id SkinColors only for
 * injection into GameSettingsSystem, then registers GameSettingsSystem as a single shared
 * instance.
 */
using UnityEngine;
using Zenject;

namespace Game.Systems.GameSettingsSystem
{
    [CreateAssetMenu(fileName = "GameSettingsSystemInstaller", menuName = "Installers/GameSettingsSystemInstaller")]
    public class GameSettingsSystemInstaller : ScriptableObjectInstaller<GameSettingsSystemInstaller>
    {
        public Color[] SkinColors;

        public override void InstallBindings()
        {
            Container.BindInstance(SkinColors).WithId("SkinColors").WhenInjectedInto<Systems.GameSettingsSystem.GameSettingsSystem>();
            Container.BindInterfacesAndSelfTo<Systems.GameSettingsSystem.GameSettingsSystem>().AsSingle();
        }
    }
}
