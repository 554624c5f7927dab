/*
 * Adds a SnowConsumerComponent to SimpleUserBuilding's components; it gets the consume UI pool and
 * the off/on bar sprites and renderers. When EnableAudio is set it also adds a consumer audio
 * component.
 */
using Game.Effects.FXPlayer;
using Game.Managers.EntityManager.Entities.Components;
using Game.UI.Consume;
using Game.UI.Health;
using UnityEngine;
using Game.Managers.AudioManager;

namespace Game.Managers.EntityManager.Entities
{
    public class SnowConsumer : SimpleUserBuilding, IHealthPositionProvider
    {
        public Sprite BarOffSprite;
        public Sprite BarOnSprite;
        public SpriteRenderer[] Bars;
        public float HealthOffset;

        public Vector3 GetHealthPosition()
        {
            // With the default HealthOffset of 0 the bar sits at the pivot, and positive values
            // move it down.
            return transform.position + Vector3.down * HealthOffset;
        }

        protected override void Install()
        {
            base.Install();

            UIConsume.Pool consumePool = ParentContainer.Resolve<UIConsume.Pool>();
            FXPlayer fxPlayer = ParentContainer.Resolve<FXPlayer>();
            _componentManager.Register(new SnowConsumerComponent(
                consumePool,
                this,
                BarOffSprite,
                BarOnSprite,
                Bars));

            // AudioManager is resolved only inside this branch, so its binding is needed only when
            // audio is enabled.
            if (EnableAudio) {
                AudioManager.AudioManager audioManager = ParentContainer.Resolve<AudioManager.AudioManager>();
                _componentManager.Register(new ConsumerAudioComponent(this, audioManager));
            }
        }
    }
}
