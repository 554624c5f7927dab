/*
 * Binds the connection canvas and its status text from components under this installer's own
 * GameObject, and binds ConnectionStateImplementation with its interfaces. The WhenInjectedInto
 * conditions let the Canvas reach only UIConnectionCanvas and the TextMeshProUGUI reach only
 * UIConnectionStatusText. Every binding is non-lazy.
 */
using Game.Classes;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI.ConnectionCanvas
{
    public class UIConnectionCanvasInstaller : MonoInstaller<UIConnectionCanvasInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<Canvas>().FromMethod(x => GetComponentInChildren<Canvas>()).AsSingle().WhenInjectedInto<UIConnectionCanvas>().NonLazy();
            Container.Bind<UIConnectionCanvas>().FromMethod(x => GetComponentInChildren<UIConnectionCanvas>()).AsSingle().NonLazy();
            Container.Bind<TextMeshProUGUI>().FromMethod(x => GetComponentInChildren<TextMeshProUGUI>()).AsSingle().WhenInjectedInto<UIConnectionStatusText>().NonLazy();
            Container.Bind<UIConnectionStatusText>().FromMethod(x => GetComponentInChildren<UIConnectionStatusText>()).AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<ConnectionStateImplementation>().AsSingle().NonLazy();
        }
    }
}
