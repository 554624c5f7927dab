/*
 * Sets up a fire-consuming building: on install it resolves the consume UI pool and FX player and
 * registers a FireConsumerComponent with its fire, flash and glow references, plus consumer audio
 * when EnableAudio is set.
 */
using Game.Effects.FXPlayer;
using Game.Managers.EntityManager.Entities.Components;
using Game.UI.Consume;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities
{
    public class FireConsumer : SimpleUserBuilding, UI.Health.IHealthPositionProvider
    {
        public FXPlayable Fire;
        public FXPlayable FlashFX;
        public Transform GlowTransform;
        public float HealthOffset;

        /// <summary>
        /// With HealthOffset left at its default 0 the bar sits on the pivot; an offset of 0.5 at
        /// (1, 2, 0) gives (1, 1.5, 0).
        /// </summary>
        public Vector3 GetHealthPosition() => transform.position + Vector3.down * HealthOffset;

        protected override void Install()
        {
            base.Install();

            var consumeUIPool = ParentContainer.Resolve<UIConsume.Pool>();
            var fxPlayer = ParentContainer.Resolve<FXPlayer>();
            _componentManager.Register(new FireConsumerComponent(consumeUIPool, this, fxPlayer, Fire, FlashFX, GlowTransform));
            
            if (EnableAudio)
            {
                _componentManager.Register(new ConsumerAudioComponent(this, ParentContainer.Resolve<Game.Managers.AudioManager.AudioManager>()));
            }
        }
    }
}
