/*
 * Registers the connection stack with Zenject. It declares the state-change signal, binds the
 * codec, and binds WebSocketConnection through its interfaces, which supplies ConnectionManager's
 * IConnection. ConnectionManager is bound as a single instance, and ServerList is created eagerly.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.ConnectionManager
{
    [CreateAssetMenu(fileName = "ConnectionManagerInstaller", menuName = "Installers/ConnectionManagerInstaller")]
    public class ConnectionManagerInstaller : ScriptableObjectInstaller<ConnectionManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<ConnectionStateChangedSignal>();
            Container.Bind<ServerDefinitions.MessageCodec>().AsCached();
            Container.BindInterfacesAndSelfTo<WebSocketConnection>().AsCached();
            // Binding the interfaces registers IInitializable, ITickable and ILateTickable, so
            // Zenject drives Initialize, Tick and LateTick.
            Container.BindInterfacesAndSelfTo<ConnectionManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<ServerList>().AsSingle().NonLazy();
        }
    }
}
