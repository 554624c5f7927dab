/*
 * Keeps one Zenject memory pool per EntityType and uses those pools to give out and take back game
 * entities. Initialize copies the injected pools into a dictionary. Create looks a pool up there,
 * spawns an entity, stamps its type on it and registers it with Zenject's TickableManager. Destroy
 * reverses that registration, hides the object and puts it on a countdown queue, and Tick counts
 * the queue down and returns each entity to its pool when its count runs out. Dispose returns
 * whatever is still queued and then clears every pool, so Initialize has to run before any other
 * member does.
 */
using System;
using System.Collections.Generic;
using Game.Managers.EntityManager.Entities;
using ServerDefinitions;
using Zenject;

namespace Game.Managers.EntityManager
{
    public class EntityFactory : IInitializable, ITickable, IDisposable
    {
        /// <summary>
        /// Each pool field is filled by Zenject field injection from the binding whose Id equals
        /// this string exactly. Changing either the binding Id or the string here leaves nothing to
        /// resolve, and Zenject reports an error when it injects. A field can only be used through
        /// Create once Initialize has added it to _basePools.
        /// </summary>
        [Inject(Id = "ArcherMannequinMemoryPool")]
        private readonly BaseEntityMemoryPool _archerMannequinMemoryPool;

        [Inject(Id = "ArcherMemoryPool")]
        private readonly BaseEntityMemoryPool _archerMemoryPool;

        [Inject(Id = "ArcherTowerMemoryPool")]
        private readonly BaseEntityMemoryPool _archerTowerMemoryPool;

        [Inject(Id = "ArrowMemoryPool")]
        private readonly BaseEntityMemoryPool _arrowMemoryPool;

        [Inject(Id = "HookMemoryPool")]
        private readonly BaseEntityMemoryPool _hookMemoryPool;

        [Inject(Id = "BarrelMemoryPool")]
        private readonly BaseEntityMemoryPool _barrelMemoryPool;

        [Inject(Id = "BatMemoryPool")]
        private readonly BaseEntityMemoryPool _batMemoryPool;

        [Inject(Id = "BearMemoryPool")]
        private readonly BaseEntityMemoryPool _bearMemoryPool;

        [Inject(Id = "BigHolidayTreeMemoryPool")]
        private readonly BaseEntityMemoryPool _bigHolidayTreeMemoryPool;

        [Inject(Id = "BlackChestMemoryPool")]
        private readonly BaseEntityMemoryPool _blackChestMemoryPool;

        [Inject(Id = "BonfireMemoryPool")]
        private readonly BaseEntityMemoryPool _bonfireMemoryPool;

        [Inject(Id = "BoomerangMemoryPool")]
        private readonly BaseEntityMemoryPool _boomerangMemoryPool;

        [Inject(Id = "BoostPadMemoryPool")]
        private readonly BaseEntityMemoryPool _boostPadMemoryPool;

        [Inject(Id = "BuffaloMemoryPool")]
        private readonly BaseEntityMemoryPool _buffaloMemoryPool;

        [Inject(Id = "CactusMemoryPool")]
        private readonly BaseEntityMemoryPool _cactusMemoryPool;

        [Inject(Id = "CactusWallMemoryPool")]
        private readonly BaseEntityMemoryPool _cactusWallMemoryPool;

        [Inject(Id = "CarMemoryPool")]
        private readonly BaseEntityMemoryPool _carMemoryPool;

        [Inject(Id = "ChestMemoryPool")]
        private readonly BaseEntityMemoryPool _chestMemoryPool;

        [Inject(Id = "ChickenFarmMemoryPool")]
        private readonly BaseEntityMemoryPool _chickenFarmMemoryPool;

        [Inject(Id = "ChickenMemoryPool")]
        private readonly BaseEntityMemoryPool _chickenMemoryPool;

        [Inject(Id = "CowMemoryPool")]
        private readonly BaseEntityMemoryPool _cowMemoryPool;

        [Inject(Id = "DarkBoomerangMemoryPool")]
        private readonly BaseEntityMemoryPool _darkBoomerangMemoryPool;

        [Inject(Id = "DarkThrowingKnifeMemoryPool")]
        private readonly BaseEntityMemoryPool _darkThrowingKnifeMemoryPool;

        [Inject(Id = "DecorativeFloor1MemoryPool")]
        private readonly BaseEntityMemoryPool _decorativeFloor1MemoryPool;

        [Inject(Id = "DecorativeFloor2MemoryPool")]
        private readonly BaseEntityMemoryPool _decorativeFloor2MemoryPool;

        [Inject(Id = "DecorativeFloor3MemoryPool")]
        private readonly BaseEntityMemoryPool _decorativeFloor3MemoryPool;

        [Inject(Id = "DecorativeFloor4MemoryPool")]
        private readonly BaseEntityMemoryPool _decorativeFloor4MemoryPool;

        [Inject(Id = "DecorativeFloor5MemoryPool")]
        private readonly BaseEntityMemoryPool _decorativeFloor5MemoryPool;

        [Inject(Id = "DesertBushMemoryPool")]
        private readonly BaseEntityMemoryPool _desertBushMemoryPool;

        [Inject(Id = "DiamondDoorMemoryPool")]
        private readonly BaseEntityMemoryPool _diamondDoorMemoryPool;

        [Inject(Id = "DiamondMemoryPool")]
        private readonly BaseEntityMemoryPool _diamondMemoryPool;

        [Inject(Id = "DiamondWallMemoryPool")]
        private readonly BaseEntityMemoryPool _diamondWallMemoryPool;

        [Inject(Id = "FarmMemoryPool")]
        private readonly BaseEntityMemoryPool _farmMemoryPool;

        [Inject(Id = "FireballMemoryPool")]
        private readonly BaseEntityMemoryPool _fireballMemoryPool;

        [Inject(Id = "WebBallMemoryPool")]
        private readonly BaseEntityMemoryPool _webBallMemoryPool;

        [Inject(Id = "WebTrapMemoryPool")]
        private readonly BaseEntityMemoryPool _webTrapMemoryPool;

        [Inject(Id = "FireballTowerMemoryPool")]
        private readonly BaseEntityMemoryPool _fireballTowerMemoryPool;

        [Inject(Id = "FireMemoryPool")]
        private readonly BaseEntityMemoryPool _fireMemoryPool;

        [Inject(Id = "FireWatcherTowerMemoryPool")]
        private readonly BaseEntityMemoryPool _fireWatcherTowerMemoryPool;

        [Inject(Id = "FloorMemoryPool")]
        private readonly BaseEntityMemoryPool _floorMemoryPool;

        [Inject(Id = "FreeChestMemoryPool")]
        private readonly BaseEntityMemoryPool _freeChestMemoryPool;

        [Inject(Id = "FreezerMemoryPool")]
        private readonly BaseEntityMemoryPool _freezerMemoryPool;

        [Inject(Id = "FurnaceMemoryPool")]
        private readonly BaseEntityMemoryPool _furnaceMemoryPool;

        [Inject(Id = "GiftBoxMemoryPool")]
        private readonly BaseEntityMemoryPool _giftBoxMemoryPool;

        [Inject(Id = "GoldenDoorMemoryPool")]
        private readonly BaseEntityMemoryPool _goldenDoorMemoryPool;

        [Inject(Id = "GoldMineMemoryPool")]
        private readonly BaseEntityMemoryPool _goldMineMemoryPool;

        [Inject(Id = "GoldStoneMemoryPool")]
        private readonly BaseEntityMemoryPool _goldStoneMemoryPool;

        [Inject(Id = "GoldWallMemoryPool")]
        private readonly BaseEntityMemoryPool _goldWallMemoryPool;

        [Inject(Id = "GuardArcherMemoryPool")]
        private readonly BaseEntityMemoryPool _guardArcherMemoryPool;

        [Inject(Id = "GuardMemoryPool")]
        private readonly BaseEntityMemoryPool _guardMemoryPool;

        [Inject(Id = "WallBreakerMemoryPool")]
        private readonly BaseEntityMemoryPool _wallBreakerMemoryPool;

        [Inject(Id = "HeartstoneMemoryPool")]
        private readonly BaseEntityMemoryPool _heartstoneMemoryPool;

        [Inject(Id = "HedgehogMemoryPool")]
        private readonly BaseEntityMemoryPool _hedgehogMemoryPool;

        [Inject(Id = "HolidayTreeBuildingMemoryPool")]
        private readonly BaseEntityMemoryPool _holidayTreeBuildingMemoryPool;

        [Inject(Id = "HolidayTreeMemoryPool")]
        private readonly BaseEntityMemoryPool _holidayTreeMemoryPool;

        [Inject(Id = "HomeChickenMemoryPool")]
        private readonly BaseEntityMemoryPool _homeChickenMemoryPool;

        [Inject(Id = "HomeChickenSmallMemoryPool")]
        private readonly BaseEntityMemoryPool _homeChickenSmallMemoryPool;

        [Inject(Id = "HomePigMemoryPool")]
        private readonly BaseEntityMemoryPool _homePigMemoryPool;

        [Inject(Id = "HomePigSmallMemoryPool")]
        private readonly BaseEntityMemoryPool _homePigSmallMemoryPool;

        [Inject(Id = "IceMemoryPool")]
        private readonly BaseEntityMemoryPool _iceMemoryPool;

        [Inject(Id = "ItemMemoryPool")]
        private readonly BaseEntityMemoryPool _itemMemoryPool;

        [Inject(Id = "KnightMannequinMemoryPool")]
        private readonly BaseEntityMemoryPool _knightMannequinMemoryPool;

        [Inject(Id = "LampMemoryPool")]
        private readonly BaseEntityMemoryPool _lampMemoryPool;

        [Inject(Id = "MagicBallMemoryPool")]
        private readonly BaseEntityMemoryPool _magicBallMemoryPool;

        [Inject(Id = "MercenaryMemoryPool")]
        private readonly BaseEntityMemoryPool _mercenaryMemoryPool;

        [Inject(Id = "MolochMemoryPool")]
        private readonly BaseEntityMemoryPool _molochMemoryPool;

        [Inject(Id = "MotorcycleMemoryPool")]
        private readonly BaseEntityMemoryPool _motorcycleMemoryPool;

        [Inject(Id = "MotorcycleWithCarrycotMemoryPool")]
        private readonly BaseEntityMemoryPool _motorcycleWithCarrycotMemoryPool;

        [Inject(Id = "NightmareMemoryPool")]
        private readonly BaseEntityMemoryPool _nightmareMemoryPool;

        [Inject(Id = "PenguinMemoryPool")]
        private readonly BaseEntityMemoryPool _penguinMemoryPool;

        [Inject(Id = "PigMemoryPool")]
        private readonly BaseEntityMemoryPool _pigMemoryPool;

        [Inject(Id = "PlatformMemoryPool")]
        private readonly BaseEntityMemoryPool _platformMemoryPool;

        [Inject(Id = "PlayerMemoryPool")]
        private readonly BaseEntityMemoryPool _playerMemoryPool;

        [Inject(Id = "PoliceCarMemoryPool")]
        private readonly BaseEntityMemoryPool _policeCarMemoryPool;

        [Inject(Id = "PowderMemoryPool")]
        private readonly BaseEntityMemoryPool _powderMemoryPool;

        [Inject(Id = "PrivateChestMemoryPool")]
        private readonly BaseEntityMemoryPool _privateChestMemoryPool;

        [Inject(Id = "PumpkinLampMemoryPool")]
        private readonly BaseEntityMemoryPool _pumpkinLampMemoryPool;

        [Inject(Id = "RabbitMemoryPool")]
        private readonly BaseEntityMemoryPool _rabbitMemoryPool;

        [Inject(Id = "RedSpiderMemoryPool")]
        private readonly BaseEntityMemoryPool _redSpiderMemoryPool;

        [Inject(Id = "RepairBoxMemoryPool")]
        private readonly BaseEntityMemoryPool _repairBoxMemoryPool;

        [Inject(Id = "RockMineMemoryPool")]
        private readonly BaseEntityMemoryPool _rockMineMemoryPool;

        [Inject(Id = "SmelterMemoryPool")]
        private readonly BaseEntityMemoryPool _smelterMemoryPool;

        [Inject(Id = "RockWallMemoryPool")]
        private readonly BaseEntityMemoryPool _rockWallMemoryPool;

        [Inject(Id = "SantaMemoryPool")]
        private readonly BaseEntityMemoryPool _santaMemoryPool;

        [Inject(Id = "ScooterMemoryPool")]
        private readonly BaseEntityMemoryPool _scooterMemoryPool;

        [Inject(Id = "SecretChestMemoryPool")]
        private readonly BaseEntityMemoryPool _secretChestMemoryPool;

        [Inject(Id = "Shadow1MemoryPool")]
        private readonly BaseEntityMemoryPool _shadow1MemoryPool;

        [Inject(Id = "Shadow1UnitMemoryPool")]
        private readonly BaseEntityMemoryPool _shadow1UnitMemoryPool;

        [Inject(Id = "Shadow2MemoryPool")]
        private readonly BaseEntityMemoryPool _shadow2MemoryPool;

        [Inject(Id = "Shadow2UnitMemoryPool")]
        private readonly BaseEntityMemoryPool _shadow2UnitMemoryPool;

        [Inject(Id = "SkeletonMemoryPool")]
        private readonly BaseEntityMemoryPool _skeletonMemoryPool;

        /// <summary>
        /// This Id is capitalized differently from the field name. Only the Id string has to match
        /// the binding; the field name plays no part in resolution.
        /// </summary>
        [Inject(Id = "SnowBallMemoryPool")]
        private readonly BaseEntityMemoryPool _snowballMemoryPool;

        [Inject(Id = "SnowballTowerMemoryPool")]
        private readonly BaseEntityMemoryPool _snowballTowerMemoryPool;

        [Inject(Id = "SnowGoldStoneMemoryPool")]
        private readonly BaseEntityMemoryPool _snowGoldStoneMemoryPool;

        [Inject(Id = "SnowManMemoryPool")]
        private readonly BaseEntityMemoryPool _snowmanMemoryPool;

        [Inject(Id = "SnowMobileMemoryPool")]
        private readonly BaseEntityMemoryPool _snowMobileMemoryPool;

        [Inject(Id = "SnowStoneMemoryPool")]
        private readonly BaseEntityMemoryPool _snowStoneMemoryPool;

        [Inject(Id = "SnowTreeMemoryPool")]
        private readonly BaseEntityMemoryPool _snowTreeMemoryPool;

        [Inject(Id = "SpectatorMemoryPool")]
        private readonly BaseEntityMemoryPool _spectatorMemoryPool;

        [Inject(Id = "SpiderMemoryPool")]
        private readonly BaseEntityMemoryPool _spiderMemoryPool;

        [Inject(Id = "StoneMemoryPool")]
        private readonly BaseEntityMemoryPool _stoneMemoryPool;

        [Inject(Id = "SurikenMemoryPool")]
        private readonly BaseEntityMemoryPool _surikenMemoryPool;

        [Inject(Id = "ThrowingKnifeMemoryPool")]
        private readonly BaseEntityMemoryPool _throwingKnifeMemoryPool;

        [Inject(Id = "TortoiseMemoryPool")]
        private readonly BaseEntityMemoryPool _tortoiseMemoryPool;

        [Inject(Id = "TowerMemoryPool")]
        private readonly BaseEntityMemoryPool _towerMemoryPool;

        [Inject(Id = "TransportSeatMemoryPool")]
        private readonly BaseEntityMemoryPool _transportSeatMemoryPool;

        [Inject(Id = "TrapMemoryPool")]
        private readonly BaseEntityMemoryPool _trapMemoryPool;

        [Inject(Id = "TreeMemoryPool")]
        private readonly BaseEntityMemoryPool _treeMemoryPool;

        [Inject(Id = "WerewolfMemoryPool")]
        private readonly BaseEntityMemoryPool _werewolfMemoryPool;

        [Inject(Id = "WhiteBearMemoryPool")]
        private readonly BaseEntityMemoryPool _whiteBearMemoryPool;

        [Inject(Id = "WolfMemoryPool")]
        private readonly BaseEntityMemoryPool _wolfMemoryPool;

        [Inject(Id = "WolfUnitMemoryPool")]
        private readonly BaseEntityMemoryPool _wolfUnitMemoryPool;

        [Inject(Id = "WoodDoorMemoryPool")]
        private readonly BaseEntityMemoryPool _woodDoorMemoryPool;

        [Inject(Id = "WoodMineMemoryPool")]
        private readonly BaseEntityMemoryPool _woodMineMemoryPool;

        [Inject(Id = "WoodSpikesMemoryPool")]
        private readonly BaseEntityMemoryPool _woodSpikesMemoryPool;

        [Inject(Id = "WoodWallMemoryPool")]
        private readonly BaseEntityMemoryPool _woodWallMemoryPool;

        [Inject(Id = "ZombieMemoryPool")]
        private readonly BaseEntityMemoryPool _zombieMemoryPool;

        [Inject(Id = "SpiderTowerMemoryPool")]
        private readonly BaseEntityMemoryPool _spiderTowerMemoryPool;

        [Inject(Id = "SpiderChestMemoryPool")]
        private readonly BaseEntityMemoryPool _spiderChestMemoryPool;

        [Inject(Id = "SpiderCycleMemoryPool")]
        private readonly BaseEntityMemoryPool _spiderCycleMemoryPool;

        [Inject(Id = "SpiderMotherMemoryPool")]
        private readonly BaseEntityMemoryPool _spiderMotherMemoryPool;

        [Inject(Id = "SpiderCocoonMemoryPool")]
        private readonly BaseEntityMemoryPool _spiderCocoonMemoryPool;

        [Inject(Id = "ScaffoldMemoryPool")]
        private readonly BaseEntityMemoryPool _scaffoldMemoryPool;

        [Inject(Id = "PortalMemoryPool")]
        private readonly BaseEntityMemoryPool _portalMemoryPool;

        [Inject(Id = "StoneArcherTowerMemoryPool")]
        private readonly BaseEntityMemoryPool _stoneArcherTowerMemoryPool;

        [Inject(Id = "SixCarMemoryPool")]
        private readonly BaseEntityMemoryPool _sixCarMemoryPool;

        [Inject(Id = "PremiumRepairBoxMemoryPool")]
        private readonly BaseEntityMemoryPool _premiumRepairBoxMemoryPool;

        [Inject(Id = "ForeignHeartStoneMemoryPool")]
        private readonly BaseEntityMemoryPool _foreignHeartStoneMemoryPool;

        [Inject(Id = "BallMemoryPool")]
        private readonly BaseEntityMemoryPool _ballMemoryPool;



        /// <summary>
        /// Maps each EntityType to the pool that builds it. It is written only in Initialize and
        /// read by Create, Tick and Dispose. The injected BaseEntityMemoryPool fields can be stored
        /// here because they convert implicitly to IMemoryPool&lt;BaseEntity&gt;. A queued entity
        /// whose type has no entry makes the indexer throw KeyNotFoundException in Tick or Dispose.
        /// </summary>
        private readonly Dictionary<EntityType, IMemoryPool<BaseEntity>> _basePools =
            new Dictionary<EntityType, IMemoryPool<BaseEntity>>();

        /// <summary>
        /// Entities waiting to go back to their pool, each paired with the number of Tick calls
        /// still to pass before that happens. QueueToDespawn adds entries; Tick or Dispose removes
        /// them. Tuple items are read-only, so Tick replaces a whole entry to change its count.
        /// </summary>
        private readonly List<Tuple<IEntity, int>> _despawnQueue = new List<Tuple<IEntity, int>>();

        /// <summary>
        /// LazyInject resolves the TickableManager only when .Value is first read in Create or
        /// Destroy. The manager therefore does not have to be resolvable at the moment this factory
        /// is injected.
        /// </summary>
        [Inject] private LazyInject<TickableManager> _tickableManager;

        /// <summary>
        /// Returns pending entities to their pools and then clears every pool. The order matters: a
        /// queued entity is not yet back in its pool, so clearing first would leave it outside what
        /// Clear acts on, since Clear only deals with items the pool already holds.
        /// </summary>
        public void Dispose()
        {
            // Countdowns are ignored here, and every queued entity is despawned at once whatever
            // its remaining count. The cast to non-generic IMemoryPool is needed because the queue
            // holds IEntity, while IMemoryPool<BaseEntity>.Despawn takes a BaseEntity; the
            // non-generic Despawn accepts an object.
            foreach (var tuple in _despawnQueue)
            {
                ((IMemoryPool)_basePools[tuple.Item1.GetEntityType()]).Despawn(tuple.Item1);
            }

            // The list is emptied after the loop instead of inside it, because changing a List
            // during foreach throws InvalidOperationException.
            _despawnQueue.Clear();


            // Only the pools' contents are emptied. The dictionary keeps its entries, so the
            // EntityType keys stay registered after Dispose.
            foreach (var pool in _basePools)
            {
                pool.Value.Clear();
            }
        }

        /// <summary>
        /// Registers each injected pool under its EntityType. Dictionary.Add throws
        /// ArgumentException when the key already exists, so each type can be registered only once.
        /// Because Dispose never empties _basePools, a second Initialize on the same instance
        /// throws on its first Add. Create, Tick and Dispose all rely on this table being filled
        /// first.
        /// </summary>
        public void Initialize()
        {
            // To support another EntityType, add an injected pool field with its binding Id and
            // one Add line here. The order of these lines does not affect lookups.
            _basePools.Add(EntityType.Player, _playerMemoryPool);
            _basePools.Add(EntityType.Spectator, _spectatorMemoryPool);
            _basePools.Add(EntityType.Item, _itemMemoryPool);
            _basePools.Add(EntityType.Tree, _treeMemoryPool);
            _basePools.Add(EntityType.Stone, _stoneMemoryPool);
            _basePools.Add(EntityType.GoldStone, _goldStoneMemoryPool);
            _basePools.Add(EntityType.Spider, _spiderMemoryPool);
            _basePools.Add(EntityType.Pig, _pigMemoryPool);
            _basePools.Add(EntityType.Chicken, _chickenMemoryPool);
            _basePools.Add(EntityType.Cow, _cowMemoryPool);
            _basePools.Add(EntityType.Arrow, _arrowMemoryPool);
            _basePools.Add(EntityType.Hook, _hookMemoryPool);
            _basePools.Add(EntityType.Mercenary, _mercenaryMemoryPool);
            _basePools.Add(EntityType.WoodDoor, _woodDoorMemoryPool);
            _basePools.Add(EntityType.Trap, _trapMemoryPool);
            _basePools.Add(EntityType.WoodSpikes, _woodSpikesMemoryPool);
            _basePools.Add(EntityType.Tower, _towerMemoryPool);
            _basePools.Add(EntityType.Heartstone, _heartstoneMemoryPool);
            _basePools.Add(EntityType.Guard, _guardMemoryPool);
            _basePools.Add(EntityType.WallBreaker, _wallBreakerMemoryPool);
            _basePools.Add(EntityType.Archer, _archerMemoryPool);
            _basePools.Add(EntityType.Bat, _batMemoryPool);
            _basePools.Add(EntityType.Werewolf, _werewolfMemoryPool);
            _basePools.Add(EntityType.Skeleton, _skeletonMemoryPool);
            _basePools.Add(EntityType.Bear, _bearMemoryPool);
            _basePools.Add(EntityType.Fireball, _fireballMemoryPool);
            _basePools.Add(EntityType.WebBall, _webBallMemoryPool);
            _basePools.Add(EntityType.WebTrap, _webTrapMemoryPool);
            _basePools.Add(EntityType.Fire, _fireMemoryPool);
            _basePools.Add(EntityType.Powder, _powderMemoryPool);
            _basePools.Add(EntityType.RedSpider, _redSpiderMemoryPool);

            _basePools.Add(EntityType.Barrel, _barrelMemoryPool);
            _basePools.Add(EntityType.HomePig, _homePigMemoryPool);
            _basePools.Add(EntityType.HomePigSmall, _homePigSmallMemoryPool);
            _basePools.Add(EntityType.Farm, _farmMemoryPool);
            _basePools.Add(EntityType.HomeChicken, _homeChickenMemoryPool);
            _basePools.Add(EntityType.HomeChickenSmall, _homeChickenSmallMemoryPool);
            _basePools.Add(EntityType.ChickenFarm, _chickenFarmMemoryPool);
            _basePools.Add(EntityType.BoostPad, _boostPadMemoryPool);
            _basePools.Add(EntityType.Platform, _platformMemoryPool);
            _basePools.Add(EntityType.Chest, _chestMemoryPool);
            _basePools.Add(EntityType.ArcherTower, _archerTowerMemoryPool);
            _basePools.Add(EntityType.FireWatcherTower, _fireWatcherTowerMemoryPool);
            _basePools.Add(EntityType.KnightMannequin, _knightMannequinMemoryPool);
            _basePools.Add(EntityType.GuardArcher, _guardArcherMemoryPool);


            _basePools.Add(EntityType.Lamp, _lampMemoryPool);
            _basePools.Add(EntityType.Nightmare, _nightmareMemoryPool);
            _basePools.Add(EntityType.PrivateChest, _privateChestMemoryPool);
            _basePools.Add(EntityType.Shadow1, _shadow1MemoryPool);
            _basePools.Add(EntityType.Shadow2, _shadow2MemoryPool);
            _basePools.Add(EntityType.Shadow1Unit, _shadow1UnitMemoryPool);
            _basePools.Add(EntityType.Shadow2Unit, _shadow2UnitMemoryPool);
            _basePools.Add(EntityType.Diamond, _diamondMemoryPool);
            _basePools.Add(EntityType.Car, _carMemoryPool);
            _basePools.Add(EntityType.TransportSeat, _transportSeatMemoryPool);
            _basePools.Add(EntityType.Bonfire, _bonfireMemoryPool);
            _basePools.Add(EntityType.SnowStone, _snowStoneMemoryPool);
            _basePools.Add(EntityType.SnowGoldStone, _snowGoldStoneMemoryPool);
            _basePools.Add(EntityType.SnowTree, _snowTreeMemoryPool);
            _basePools.Add(EntityType.Ice, _iceMemoryPool);
            _basePools.Add(EntityType.Wolf, _wolfMemoryPool);
            _basePools.Add(EntityType.WhiteBear, _whiteBearMemoryPool);
            _basePools.Add(EntityType.Rabbit, _rabbitMemoryPool);
            _basePools.Add(EntityType.Motorcycle, _motorcycleMemoryPool);
            _basePools.Add(EntityType.FireballTower, _fireballTowerMemoryPool);
            _basePools.Add(EntityType.Penguin, _penguinMemoryPool);
            _basePools.Add(EntityType.DiamondDoor, _diamondDoorMemoryPool);
            _basePools.Add(EntityType.WolfUnit, _wolfUnitMemoryPool);
            _basePools.Add(EntityType.SecretChest, _secretChestMemoryPool);
            _basePools.Add(EntityType.ThrowingKnife, _throwingKnifeMemoryPool);
            _basePools.Add(EntityType.RepairBox, _repairBoxMemoryPool);
            _basePools.Add(EntityType.Smelter, _smelterMemoryPool);
            _basePools.Add(EntityType.Boomerang, _boomerangMemoryPool);
            _basePools.Add(EntityType.Zombie, _zombieMemoryPool);
            _basePools.Add(EntityType.PumpkinLamp, _pumpkinLampMemoryPool);
            _basePools.Add(EntityType.DarkBoomerang, _darkBoomerangMemoryPool);
            _basePools.Add(EntityType.DarkThrowingKnife, _darkThrowingKnifeMemoryPool);
            _basePools.Add(EntityType.Hedgehog, _hedgehogMemoryPool);
            _basePools.Add(EntityType.SnowMobile, _snowMobileMemoryPool);
            _basePools.Add(EntityType.Scooter, _scooterMemoryPool);
            _basePools.Add(EntityType.PoliceCar, _policeCarMemoryPool);
            _basePools.Add(EntityType.MotorcycleWithCarrycot, _motorcycleWithCarrycotMemoryPool);
            _basePools.Add(EntityType.WoodMine, _woodMineMemoryPool);
            _basePools.Add(EntityType.RockMine, _rockMineMemoryPool);
            _basePools.Add(EntityType.GoldMine, _goldMineMemoryPool);
            _basePools.Add(EntityType.Floor, _floorMemoryPool);
            _basePools.Add(EntityType.WoodWall, _woodWallMemoryPool);
            _basePools.Add(EntityType.GoldWall, _goldWallMemoryPool);
            _basePools.Add(EntityType.RockWall, _rockWallMemoryPool);
            _basePools.Add(EntityType.DiamondWall, _diamondWallMemoryPool);
            _basePools.Add(EntityType.ArcherMannequin, _archerMannequinMemoryPool);
            _basePools.Add(EntityType.Snowman, _snowmanMemoryPool);
            _basePools.Add(EntityType.Snowball, _snowballMemoryPool);
            _basePools.Add(EntityType.GoldenDoor, _goldenDoorMemoryPool);
            _basePools.Add(EntityType.Santa, _santaMemoryPool);
            _basePools.Add(EntityType.MagicBall, _magicBallMemoryPool);
            _basePools.Add(EntityType.SnowballTower, _snowballTowerMemoryPool);
            _basePools.Add(EntityType.DecorativeFloor1, _decorativeFloor1MemoryPool);
            _basePools.Add(EntityType.GiftBox, _giftBoxMemoryPool);
            _basePools.Add(EntityType.HolidayTree, _holidayTreeMemoryPool);
            _basePools.Add(EntityType.BigHolidayTree, _bigHolidayTreeMemoryPool);
            _basePools.Add(EntityType.HolidayTreeBuilding, _holidayTreeBuildingMemoryPool);
            _basePools.Add(EntityType.DecorativeFloor2, _decorativeFloor2MemoryPool);
            _basePools.Add(EntityType.DecorativeFloor3, _decorativeFloor3MemoryPool);
            _basePools.Add(EntityType.DecorativeFloor4, _decorativeFloor4MemoryPool);
            _basePools.Add(EntityType.DecorativeFloor5, _decorativeFloor5MemoryPool);
            _basePools.Add(EntityType.Cactus, _cactusMemoryPool);
            _basePools.Add(EntityType.Furnace, _furnaceMemoryPool);
            _basePools.Add(EntityType.DesertBush, _desertBushMemoryPool);
            _basePools.Add(EntityType.FreeChest, _freeChestMemoryPool);
            _basePools.Add(EntityType.Moloch, _molochMemoryPool);
            _basePools.Add(EntityType.Tortoise, _tortoiseMemoryPool);
            _basePools.Add(EntityType.Buffalo, _buffaloMemoryPool);
            _basePools.Add(EntityType.Suriken, _surikenMemoryPool);
            _basePools.Add(EntityType.CactusWall, _cactusWallMemoryPool);
            _basePools.Add(EntityType.Freezer, _freezerMemoryPool);
            _basePools.Add(EntityType.BlackChest, _blackChestMemoryPool);
            _basePools.Add(EntityType.SpiderTower, _spiderTowerMemoryPool);
            _basePools.Add(EntityType.SpiderChest, _spiderChestMemoryPool);
            _basePools.Add(EntityType.Spidercycle, _spiderCycleMemoryPool);
            _basePools.Add(EntityType.SpiderMother, _spiderMotherMemoryPool);
            _basePools.Add(EntityType.SpiderCocoon, _spiderCocoonMemoryPool);
            _basePools.Add(EntityType.Scaffold, _scaffoldMemoryPool);
            _basePools.Add(EntityType.Portal, _portalMemoryPool);
            _basePools.Add(EntityType.StoneArcherTower, _stoneArcherTowerMemoryPool);
            _basePools.Add(EntityType.SixCar, _sixCarMemoryPool);
            _basePools.Add(EntityType.PremiumRepairBox, _premiumRepairBoxMemoryPool);
            _basePools.Add(EntityType.ForeignHeartStone, _foreignHeartStoneMemoryPool);
            // A type that exists in EntityType but is never added here cannot be created; Create
            // throws for it.
            _basePools.Add(EntityType.Ball, _ballMemoryPool);
        }

        /// <summary>
        /// Moves every pending despawn forward by one step. QueueToDespawn adds entries with count
        /// 1. The first Tick after Destroy lowers the count to 0, and the second despawns the
        /// entity and removes the entry. Any entry already at 0 or below is despawned on the next
        /// Tick that reaches it.
        /// </summary>
        public void Tick()
        {
            // The loop walks backwards so that RemoveAt only shifts entries that have already been
            // visited. Walking forwards would skip the entry that slides into the freed slot.
            for (var index = _despawnQueue.Count - 1; index >= 0; index--)
            {
                // A count of zero or less means the wait is over. With the starting count of 1
                // from QueueToDespawn, this branch is reached on the second Tick after Destroy.
                if (_despawnQueue[index].Item2 <= 0)
                {
                    // The pool is found from the entity's own type, which Create set through
                    // SetEntityType. The entity therefore returns to the pool it came from, as
                    // long as its type was not changed in between.
                    var item = _despawnQueue[index].Item1;
                    ((IMemoryPool)_basePools[item.GetEntityType()]).Despawn(item);
                    // Removing at the current index leaves the lower indices still to be visited
                    // where they were.
                    _despawnQueue.RemoveAt(index);
                }
                else
                {
                    // A new tuple with the count lowered by one replaces the old one at the same
                    // index, for example (entity, 1) becomes (entity, 0). The entity itself stays
                    // in the queue and in no pool.
                    _despawnQueue[index] =
                        new Tuple<IEntity, int>(_despawnQueue[index].Item1, _despawnQueue[index].Item2 - 1);
                }
            }
        }

        /// <summary>
        /// Takes an entity from the pool registered for the type, stamps the type on it and adds it
        /// to the TickableManager so its Tick gets called. The caller receives it as IEntity.
        /// Destroy is the counterpart: it removes the entity from the TickableManager and later
        /// returns it to this pool.
        /// </summary>
        public IEntity Create(EntityType entityType)
        {
            // An unregistered type stops here with a plain Exception naming the type, before any
            // pool is touched. This check keeps the indexer below from throwing
            // KeyNotFoundException instead.
            if (!_basePools.ContainsKey(entityType))
                throw new Exception($"Can't create entity: {entityType}");

            // Spawn returns a BaseEntity, either reused from the pool's inactive items or newly
            // built by the pool; which of the two happens is up to the pool.
            var spawn = _basePools[entityType].Spawn();
            // Tick and Dispose read this value back through GetEntityType to choose the pool for
            // Despawn, so the type must be set before the entity can be queued for return.
            spawn.SetEntityType(entityType);
            // Registering the entity is what makes the TickableManager call its Tick. The first
            // Create also resolves the lazy manager here by reading .Value.
            _tickableManager.Value.Add(spawn);
            return spawn;
        }

        /// <summary>
        /// Takes the entity out of play at once but returns it to its pool only later. It stops
        /// being ticked, its GameObject is deactivated, and it is queued so that the second Tick
        /// after this call despawns it, or Dispose does so earlier. Until then the pool does not
        /// hold it, so Spawn cannot hand the same object out while it waits.
        /// </summary>
        public void Destroy(IEntity entity)
        {
            // For entities made by Create, the as cast yields the same BaseEntity that Create
            // added to the TickableManager.
            _tickableManager.Value.Remove(entity as BaseEntity);
            // Deactivating hides the object right away, even though Despawn only runs after later
            // Tick calls.
            entity.GetTransform().gameObject.SetActive(false);
            // Each call adds a new entry without searching the queue. Destroying the same entity
            // twice therefore gives two entries and two Despawn calls for it.
            QueueToDespawn(entity);
        }

        /// <summary>
        /// Starts the countdown that Tick reads, and is the only place entries enter the queue.
        /// </summary>
        private void QueueToDespawn(IEntity entity)
        {
            // The starting count of 1 means the next Tick lowers it to 0 and the Tick after that
            // despawns the entity. A larger start value delays the return by that many more Tick
            // calls.
            _despawnQueue.Add(new Tuple<IEntity, int>(entity, 1));
        }
    }
}
