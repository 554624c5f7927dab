/*
 * Editor-creatable installer asset that binds the close-warning manager as one eagerly created
 * shared instance under its interfaces and its own type.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.CloseWarningManager
{
    [CreateAssetMenu(fileName = "CloseWarningManagerInstaller", menuName = "Installers/CloseWarningManagerInstaller")]
    public class CloseWarningManagerInstaller : ScriptableObjectInstaller<CloseWarningManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<CloseWarningManager>().AsSingle().NonLazy();
        }
    }
}
