/*
 * Declares the item configuration loaded signal so it can be used on the signal bus, then binds
 * ItemManager as an eager singleton under itself and its interfaces.
 */
using Game.Managers.ItemManager.Bus;
using ServerDefinitions;
using UnityEngine;
using Zenject;

namespace Game.Managers.ItemManager
{
    [CreateAssetMenu(fileName = "ItemManagerInstaller", menuName = "Installers/ItemManagerInstaller")]
    public class ItemManagerInstaller : ScriptableObjectInstaller<ItemManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<ItemConfigurationLoadedSignal>();

            Container.BindInterfacesAndSelfTo<ItemManager>().AsSingle().NonLazy();
        }
    }
}
