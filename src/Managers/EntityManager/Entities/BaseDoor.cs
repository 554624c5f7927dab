/*
 * Building entity whose DoorComponent receives the OpenState and CloseState objects; a
 * door-specific audio component is added only when EnableAudio is set.
 */
using Game.Managers.AudioManager;
using Game.Managers.EntityManager.Entities.Classes;
using Game.Managers.EntityManager.Entities.Components;
using Game.Managers.PingManager;
using Game.UI.Windows.ChestWindow;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities
{
    public class BaseDoor : SimpleUserBuilding
    {
        public GameObject CloseState;
        public GameObject OpenState;

        protected override void Install()
        {
            base.Install();
            
            _componentManager.Register(new DoorComponent(this, OpenState, CloseState));
            
            if (EnableAudio == true)
            {
                _componentManager.Register(new DoorAudioComponent(this, ParentContainer.Resolve<AudioManager.AudioManager>()));
            }
        }
    }
}
