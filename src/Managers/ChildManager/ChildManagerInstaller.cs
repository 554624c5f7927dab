/*
 * Declares the two child-count signals that ChildManager fires, then binds ChildManager eagerly as
 * a singleton under itself and its interfaces.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.ChildManager
{
    [CreateAssetMenu(fileName = "ChildManagerInstaller", menuName = "Installers/ChildManagerInstaller")]
    public class ChildManagerInstaller : ScriptableObjectInstaller<ChildManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<ChildCountUpdatedSignal>();
            Container.DeclareSignal<ChildCountResetSignal>();
            Container.BindInterfacesAndSelfTo<ChildManager>().AsSingle().NonLazy();
        }
    }
}
