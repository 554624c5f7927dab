/*
 * Binds ChatManager eagerly as a singleton under itself and its interfaces, so Zenject calls its
 * Initialize and Dispose.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.ChatManager
{
    [CreateAssetMenu(fileName = "ChatManagerInstaller", menuName = "Installers/ChatManagerInstaller")]
    public class ChatManagerInstaller : ScriptableObjectInstaller<ChatManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<ChatManager>().AsSingle().NonLazy();
        }
    }
}
