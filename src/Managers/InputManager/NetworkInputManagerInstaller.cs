/*
 * Registers NetworkInputManager as an eager singleton under itself and every interface it
 * implements, so Zenject creates it at startup.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.InputManager
{
    [CreateAssetMenuAttribute(fileName = "NetworkInputManagerInstaller", menuName = "Installers/NetworkInputManagerInstaller")]
    public class NetworkInputManagerInstaller : ScriptableObjectInstaller<NetworkInputManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<NetworkInputManager.NetworkInputManager>().AsSingle().NonLazy();
        }
    }
}
