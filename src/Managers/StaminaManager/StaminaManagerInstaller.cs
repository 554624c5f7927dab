/*
 * Declares StaminaUpdatedSignal before StaminaManager fires it. Zenject rejects signals that were
 * never declared. StaminaManager is bound as a non-lazy singleton, so it listens for replication
 * from the moment the container is built.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.StaminaManager
{
    [CreateAssetMenu(fileName = "StaminaManagerInstaller", menuName = "Installers/StaminaManagerInstaller" )]
    public class StaminaManagerInstaller : ScriptableObjectInstaller<StaminaManagerInstaller> 
    {
        public override void InstallBindings() 
        {
            //Signal
            Container.DeclareSignal<StaminaUpdatedSignal>();

            //BINDINGS
            Container.BindInterfacesAndSelfTo<StaminaManager>().AsSingle().NonLazy();
        }
    }
}
