/*
 * Installer asset that can be created from the editor menu; its InstallBindings adds nothing, so
 * installing it leaves the container unchanged.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.TestManager
{
    [CreateAssetMenu(fileName = "TestManagerInstaller", menuName = "Installers/TestManagerInstaller")]
    public class TestManagerInstaller : ScriptableObjectInstaller<TestManagerInstaller>
    {
        public override void InstallBindings()
        {
            
        }
    }
}
