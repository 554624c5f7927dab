/*
 * Building entity whose only addition over SimpleUserBuilding is the enemy audio component,
 * registered only when EnableAudio is set.
 */
using Game.Managers.AudioManager;
using Game.Managers.EntityManager.Entities.Components;
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.PingManager;

namespace Game.Managers.EntityManager.Entities
{
    public class BaseTower : SimpleUserBuilding
    {
        protected override void Install()
        {
            base.Install();
            
            if (EnableAudio == true)
            {
                _componentManager.Register(new EnemyAudioComponent(this, ParentContainer.Resolve<AudioManager.AudioManager>()));
            }
        }
    }
}
