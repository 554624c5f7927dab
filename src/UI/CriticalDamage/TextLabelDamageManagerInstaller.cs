/*
 * Binds the damage label pool from the injected prefab under "WorldSpace/Critical" on the game
 * canvas, with no preset size. Binds the manager non-lazily with its interfaces, so Zenject calls
 * its Initialize and Dispose.
 */
using Game.UI.GameCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.CriticalDamage
{
    public class TextLabelDamageManagerInstaller : Installer<TextLabelDamageManagerInstaller>
    {
        [Inject] public GameObject UICriticalDamagePrefab;

        public override void InstallBindings()
        {
            Container.BindMemoryPool<UITextLabelDamage, UITextLabelDamage.Pool>()
                     .FromComponentInNewPrefab(UICriticalDamagePrefab)
                     .UnderTransform(x => x.Container.Resolve<UIGameCanvas>()
                                           .transform.Find("WorldSpace/Critical"));

            Container.BindInterfacesAndSelfTo<TextLabelDamageManager>().AsSingle().NonLazy();
        }
    }
}
