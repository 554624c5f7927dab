/*
 * Hands out and takes back hats by item type. Each hat type has its own HatMemoryPool, injected
 * under a string id. Initialize maps each ItemType listed there to its pool. Create spawns a hat
 * from that pool for an entity and adds it to the TickableManager so it ticks every frame. Destroy
 * undoes both steps in reverse. Initialize must run before Create or Destroy, since the dictionary
 * starts empty.
 */
using System.Collections.Generic;
using ServerDefinitions;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Hats
{
    public class HatsFactory : IInitializable
    {
        /// <summary>
        /// Each id must match the id of a HatMemoryPool binding. Because these injections are not
        /// optional, a missing binding makes injecting this factory fail.
        /// </summary>
        [Inject(Id = "BaseballHatMemoryPool")] private readonly HatMemoryPool _baseballHatMemoryPool;
        [Inject(Id = "BearHatMemoryPool")] private readonly HatMemoryPool _bearHatMemoryPool;
        [Inject(Id = "BoneHatMemoryPool")] private readonly HatMemoryPool _boneHatMemoryPool;
        [Inject(Id = "BushHatMemoryPool")] private readonly HatMemoryPool _bushHatMemoryPool;
        [Inject(Id = "CactusHatMemoryPool")] private readonly HatMemoryPool _cactusHatMemoryPool;
        [Inject(Id = "CrownHatMemoryPool")] private readonly HatMemoryPool _crownHatMemoryPool;
        [Inject(Id = "DruidHatMemoryPool")] private readonly HatMemoryPool _druidHatMemoryPool;
        [Inject(Id = "FurHatMemoryPool")] private readonly HatMemoryPool _furHatMemoryPool;
        [Inject(Id = "JasonHatMemoryPool")] private readonly HatMemoryPool _jasonHatMemoryPool;
        [Inject(Id = "LampHatMemoryPool")] private readonly HatMemoryPool _lampHatMemoryPool;
        [Inject(Id = "MagicHatMemoryPool")] private readonly HatMemoryPool _magicHatMemoryPool;
        [Inject(Id = "MedicineHatMemoryPool")] private readonly HatMemoryPool _medicineHatMemoryPool;
        [Inject(Id = "NightmareHatMemoryPool")] private readonly HatMemoryPool _nightmareHatMemoryPool;
        [Inject(Id = "PilotHatMemoryPool")] private readonly HatMemoryPool _pilotHatMemoryPool;
        [Inject(Id = "SpiderHatMemoryPool")] private readonly HatMemoryPool _spiderHatMemoryPool;

        [Inject(Id = "PropellerHatMemoryPool")]
        private readonly HatMemoryPool _propellerHatMemoryPool;

        [Inject(Id = "PumpkinHatMemoryPool")] private readonly HatMemoryPool _pumpkinHatMemoryPool;
        [Inject(Id = "RocketHatMemoryPool")] private readonly HatMemoryPool _rocketHatMemoryPool;
        [Inject(Id = "SantaHatMemoryPool")] private readonly HatMemoryPool _santaHatMemoryPool;
        [Inject(Id = "ShooterHatMemoryPool")] private readonly HatMemoryPool _shooterHatMemoryPool;
        [Inject(Id = "SonicHatMemoryPool")] private readonly HatMemoryPool _sonicHatMemoryPool;
        [Inject(Id = "SpeedHatMemoryPool")] private readonly HatMemoryPool _speedHatMemoryPool;
        [Inject(Id = "SpikeHatMemoryPool")] private readonly HatMemoryPool _spikeHatMemoryPool;
        [Inject(Id = "TechHatMemoryPool")] private readonly HatMemoryPool _techHatMemoryPool;
        [Inject(Id = "ThiefHatMemoryPool")] private readonly HatMemoryPool _thiefHatMemoryPool;
        [Inject(Id = "TouristHatMemoryPool")] private readonly HatMemoryPool _touristHatMemoryPool;
        [Inject(Id = "VampireHatMemoryPool")] private readonly HatMemoryPool _vampireHatMemoryPool;

        [Inject(Id = "PinkShooterHatMemoryPool")]
        private readonly HatMemoryPool _pinkShooterHatMemoryPool;

        [Inject(Id = "CowHatMemoryPool")] private readonly HatMemoryPool _cowHatMemoryPool;

        /// <summary>
        /// Filled once in Initialize. Dictionary.Add throws on a duplicate key, so listing an
        /// ItemType twice makes initialization fail.
        /// </summary>
        private readonly Dictionary<ItemType, HatMemoryPool> _pools =
            new Dictionary<ItemType, HatMemoryPool>();

        /// <summary>
        /// Lazy, so the TickableManager is resolved on the first Create or Destroy instead of when
        /// this factory is injected.
        /// </summary>
        [Inject] private LazyInject<TickableManager> _tickableManager;

        /// <summary>
        /// Adding a hat type takes three matching pieces: a pool binding with a new id, a field
        /// injected with that id, and an entry here that maps its ItemType to that field.
        /// </summary>
        public void Initialize()
        {
            _pools.Add(ItemType.PropellerHat, _propellerHatMemoryPool);
            _pools.Add(ItemType.BushHat, _bushHatMemoryPool);
            _pools.Add(ItemType.SpeedHat, _speedHatMemoryPool);
            _pools.Add(ItemType.LampHat, _lampHatMemoryPool);
            _pools.Add(ItemType.NightmareHat, _nightmareHatMemoryPool);
            _pools.Add(ItemType.FurHat, _furHatMemoryPool);
            _pools.Add(ItemType.BoneHat, _boneHatMemoryPool);
            _pools.Add(ItemType.SpikeHat, _spikeHatMemoryPool);
            _pools.Add(ItemType.CrownHat, _crownHatMemoryPool);
            _pools.Add(ItemType.DruidHat, _druidHatMemoryPool);
            _pools.Add(ItemType.VampireHat, _vampireHatMemoryPool);
            _pools.Add(ItemType.BearHat, _bearHatMemoryPool);
            _pools.Add(ItemType.TechHat, _techHatMemoryPool);
            _pools.Add(ItemType.TouristHat, _touristHatMemoryPool);
            _pools.Add(ItemType.ThiefHat, _thiefHatMemoryPool);
            _pools.Add(ItemType.JasonHat, _jasonHatMemoryPool);
            _pools.Add(ItemType.PumpkinHat, _pumpkinHatMemoryPool);
            _pools.Add(ItemType.ShooterHat, _shooterHatMemoryPool);
            _pools.Add(ItemType.SonicHat, _sonicHatMemoryPool);
            _pools.Add(ItemType.RocketHat, _rocketHatMemoryPool);
            _pools.Add(ItemType.MedicineHat, _medicineHatMemoryPool);
            _pools.Add(ItemType.SantaHat, _santaHatMemoryPool);
            _pools.Add(ItemType.MagicHat, _magicHatMemoryPool);
            _pools.Add(ItemType.BaseballHat, _baseballHatMemoryPool);
            _pools.Add(ItemType.PilotHat, _pilotHatMemoryPool);
            _pools.Add(ItemType.CactusHat, _cactusHatMemoryPool);
            _pools.Add(ItemType.SpiderHat, _spiderHatMemoryPool);

            _pools.Add(ItemType.PinkShooterHat, _pinkShooterHatMemoryPool);
            
            _pools.Add(ItemType.CowHat, _cowHatMemoryPool);
        }

        public BaseHat Create(ItemType itemType, IEntity entity)
        {
            // An ItemType with no entry throws KeyNotFoundException. The entity reaches the hat's
            // Reinitialize through HatMemoryPool.Reinitialize.
            var hat = _pools[itemType].Spawn(entity);
            // Registering the hat makes its Tick run every frame, which forwards to its components
            // such as AnimationHatComponent.
            _tickableManager.Value.Add(hat);
            return hat;
        }

        public void Destroy(BaseHat hat)
        {
            // Ticking stops before the despawn, so components never tick on a hat that is back in
            // the pool.
            _tickableManager.Value.Remove(hat);
            // The pool is found through the hat's own GetItemType, which by default returns its
            // serialized ItemType field. This must equal the key the hat was spawned with, or the
            // despawn goes to the wrong pool or throws.
            _pools[hat.GetItemType()].Despawn(hat);
        }
    }
}
