/*
 * Zenject installer asset that binds a single BadgeManager, created eagerly at container start and
 * resolvable as itself and its interfaces.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.BadgeManager
{
    [CreateAssetMenu(fileName = "BadgeManagerInstaller", menuName = "Installers/BadgeManagerInstaller")]
    public class BadgeManagerInstaller : ScriptableObjectInstaller<BadgeManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<BadgeManager>().AsSingle().NonLazy();
        }
    }
}
