/*
 * Sets up a spraying building: it registers a FireWatcherComponent with a -90 degree rotation
 * around Z and a SprayComponent, plus spray audio when EnableAudio is set.
 */
using Game.Effects.FXPlayer;
using Game.Managers.EntityManager.Entities.Components;
using UnityEngine;

namespace Game.Managers.EntityManager.Entities
{
    public class FireWatcher : SimpleUserBuilding
    {
        public GameObject SprayEffect;

        protected override void Install()
        {
            base.Install();

            var fxPlayer = ParentContainer.Resolve<FXPlayer>();
            
            _componentManager.Register(new FireWatcherComponent(this, Quaternion.Euler(0, 0, -90f)));
            // Uses the first child transform, so the prefab needs at least one child or GetChild
            // throws.
            _componentManager.Register(new SprayComponent(this, fxPlayer, transform.GetChild(0), SprayEffect));
            
            if (EnableAudio)
            {
                _componentManager.Register(new SprayAudioComponent(this, ParentContainer.Resolve<Game.Managers.AudioManager.AudioManager>()));
            }
        }
    }
}
