/*
 * Binds one shared LogManager; it is lazy, so it is made on first injection, and parameters set by
 * one user appear in everyone's lines.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.LogManager
{
    [CreateAssetMenu(fileName = "LogManagerInstaller", menuName = "Installers/LogManagerInstaller")]
    public class LogManagerInstaller : ScriptableObjectInstaller<LogManagerInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<LogManager>().AsSingle();
        }
    }
}
