using System.Linq;
using DG.Tweening;
using Game.Managers.EntityManager;
using Game.Managers.EntityManager.Entities;
using Game.Managers.InputManager.VirtualJoystick;
using Game.Systems.LocalizationSystem;
using Game.UI.InteractionLabel;
using Server;
using ServerDefinitions;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ControlsTests : GameTest
    {
        // Screen points on the left (movement) and right (aim and attack) halves of the 1920x1080 screen.
        private static readonly Vector2 LeftStick = new Vector2(300, 500);
        private static readonly Vector2 RightStick = new Vector2(1500, 500);

        private EntityManager _entities;
        private BaseEntity _me;
        private BaseDoor _door;

        private void Start(StandInServer server, string nickname)
        {
            server.Start();
            _player = Player.Player.Setup();
            Login(nickname);
            _entities = Game.Resolve<EntityManager>();
            RunUntil(() => _entities.PlayerEntity != null);
            _me = (BaseEntity)_entities.PlayerEntity;
            _door = (BaseDoor)_entities.EnumerateEntities().Single(e => e.GetEntityType() == EntityType.WoodDoor);
            // The joystick display lies under the fingers.
            GraphicRaycaster.PointerTargets.Add(Game.Resolve<JoysticksDisplay>().gameObject);
        }

        [Fact]
        public void TheLeftStickMovesThePlayerAndTheRightStickAimsAndAttacks()
        {
            using (var server = new StandInServer(Port))
            {
                Start(server, "Mover");
                Vector3 start = _me.transform.position;
                // A tap too short to make a stick moves nothing.
                Touch(1, TouchPhase.Began, LeftStick);
                Touch(1, TouchPhase.Ended, LeftStick + new Vector2(-100, 0));
                Input.touches = new Touch[0];
                RunFrames(30);
                Assert.Equal(start, _me.transform.position);

                Drag(1, LeftStick, LeftStick + new Vector2(-100, 0), () => _me.transform.position.x < _door.transform.position.x + 1.5f);
                Assert.Equal(start.y, _me.transform.position.y, 2);

                Drag(2, RightStick, RightStick + new Vector2(-100, 0), () => _me.GetComponent<SkeletonAnimation>().AnimationName == "attack");
                RunUntil(() => DOTween.IsTweening(_door.transform));
            }
        }

        [Fact]
        public void TheInteractButtonOpensAndClosesTheDoorInReach()
        {
            using (var server = new StandInServer(Port))
            {
                Start(server, "Opener");
                var label = Game.Resolve<InteractLabel>();
                var button = Game.Resolve<InteractButton>();
                var texts = _player.Context.Container.Resolve<LocalizationSystem>();
                // Nothing is in reach at the spawn: no offer.
                RunFrames(60);
                Assert.False(button.gameObject.activeSelf);

                Drag(1, LeftStick, LeftStick + new Vector2(-100, 0), () => label.gameObject.activeSelf);
                Assert.Equal(texts._("ui.interactlabelmobile.opendoor"), label.GetComponentInChildren<TextMeshProUGUI>().text);
                button.GetComponent<Button>().onClick.Invoke();
                RunUntil(() => _door.OpenState.activeSelf && !_door.CloseState.activeSelf);
                RunUntil(() => label.GetComponentInChildren<TextMeshProUGUI>().text == texts._("ui.interactlabelmobile.closedoor"));
                button.GetComponent<Button>().onClick.Invoke();
                RunUntil(() => _door.CloseState.activeSelf);

                // Walking away withdraws the offer.
                Drag(1, LeftStick, LeftStick + new Vector2(100, 0), () => !label.gameObject.activeSelf);
                Assert.False(button.gameObject.activeSelf);
            }
        }
    }
}
