/*
 * Registers the entity subsystem with the Zenject container from a ScriptableObject asset whose
 * fields hold prefab references set in the Unity inspector. InstallBindings first declares the
 * removal signal, then binds the factory, manager, loader and prefab-backed provider as single
 * instances, and last creates one identified BaseEntity memory pool for each entry in a fixed
 * prefab list. Each pool parents its instances under a scene GameObject named after the pool id,
 * reusing one found by name or creating it. Pools start empty and make entities on demand by
 * instantiating their prefab and taking its BaseEntity component.
 */
using UnityEngine;
using Zenject;
using ServerDefinitions;
using System;
using System.Collections.Generic;
using Game.Managers.EntityManager.Entities;

namespace Game.Managers.EntityManager
{
    /// <summary>
    /// The asset menu entry lets a designer create this installer as a project asset, so the prefab
    /// fields below are filled per asset rather than in code; as a ScriptableObjectInstaller, its
    /// InstallBindings runs when a Zenject context that lists the asset installs its bindings.
    /// </summary>
    [CreateAssetMenu(fileName = "EntityManagerInstaller", menuName = "Installers/EntityManagerInstaller")]
    public class EntityManagerInstaller : ScriptableObjectInstaller<EntityManagerInstaller>
    {
        /// <summary>
        /// Prefab references assigned in the inspector. A field is used only if it appears in the
        /// pool list inside InstallBindings, and one left unassigned there makes Instantiate throw
        /// when its pool first needs a new entity.
        /// </summary>
        public GameObject ArcherMannequinPrefab;
        public GameObject ArcherPrefab;
        public GameObject ArcherTowerPrefab;
        public GameObject ArrowPrefab;
        public GameObject HookPrefab;
        public GameObject BarrelPrefab;
        public GameObject BatPrefab;
        public GameObject BearPrefab;
        public GameObject BigHolidayTreePrefab;
        public GameObject BlackChestPrefab;
        public GameObject BonfirePrefab;
        public GameObject BoomerangPrefab;
        public GameObject BoostPadPrefab;
        public GameObject BuffaloPrefab;
        public GameObject CactusPrefab;
        public GameObject CactusWallPrefab;
        public GameObject CarPrefab;
        public GameObject ChestPrefab;
        public GameObject ChickenFarmPrefab;
        public GameObject ChickenPrefab;
        public GameObject CowPrefab;
        public GameObject DarkBoomerangPrefab;
        public GameObject DarkThrowingKnifePrefab;
        public GameObject DecorativeFloor1Prefab;
        public GameObject DecorativeFloor2Prefab;
        public GameObject DecorativeFloor3Prefab;
        public GameObject DecorativeFloor4Prefab;
        public GameObject DecorativeFloor5Prefab;
        public GameObject DesertBushPrefab;
        public GameObject DiamondDoorPrefab;
        public GameObject DiamondPrefab;
        public GameObject DiamondWallPrefab;
        public GameObject FarmPrefab;
        public GameObject FireballPrefab;
        public GameObject FireballTowerPrefab;
        public GameObject FirePrefab;
        public GameObject FireWatcherTowerPrefab;
        public GameObject FloorPrefab;
        public GameObject FreeChestPrefab;
        public GameObject FreezerPrefab;
        public GameObject FurnacePrefab;
        public GameObject GiftBoxPrefab;
        public GameObject GoldenDoorPrefab;
        public GameObject GoldMinePrefab;
        public GameObject GoldStonePrefab;
        public GameObject GoldWallPrefab;
        public GameObject GuardArcherPrefab;
        public GameObject GuardPrefab;
        public GameObject WallBreakerPrefab;
        public GameObject HeartstonePrefab;
        public GameObject HedgehogPrefab;
        public GameObject HolidayTreeBuildingPrefab;
        public GameObject HolidayTreePrefab;
        public GameObject HomeChickenPrefab;
        public GameObject HomeChickenSmallPrefab;
        public GameObject HomePigPrefab;
        public GameObject HomePigSmallPrefab;
        public GameObject IcePrefab;
        public GameObject ItemPrefab;
        public GameObject KnightMannequinPrefab;
        public GameObject LampPrefab;
        public GameObject MagicBallPrefab;
        public GameObject MercenaryPrefab;
        public GameObject MolochPrefab;
        public GameObject MotorcyclePrefab;
        public GameObject MotorcycleWithCarrycotPrefab;
        public GameObject NightmarePrefab;
        public GameObject PenguinPrefab;
        public GameObject PigPrefab;
        public GameObject PlatformPrefab;
        public GameObject PlayerPrefab;
        public GameObject PoliceCarPrefab;
        public GameObject PowderPrefab;
        public GameObject PrivateChestPrefab;
        public GameObject PumpkinLampPrefab;
        public GameObject RabbitPrefab;
        public GameObject RedSpiderPrefab;
        public GameObject RepairBoxPrefab;
        public GameObject RockMinePrefab;
        public GameObject RockWallPrefab;
        public GameObject SantaPrefab;
        public GameObject ScooterPrefab;
        public GameObject SecretChestPrefab;
        public GameObject Shadow1Prefab;
        public GameObject Shadow1UnitPrefab;
        public GameObject Shadow2Prefab;
        public GameObject Shadow2UnitPrefab;
        public GameObject SkeletonPrefab;
        public GameObject SnowBallPrefab;
        public GameObject SnowBallTowerPrefab;
        public GameObject SnowGoldStonePrefab;
        public GameObject SnowManPrefab;
        public GameObject SnowMobilePrefab;
        public GameObject SnowStonePrefab;
        public GameObject SnowTreePrefab;
        public GameObject SpectatorPrefab;
        public GameObject SpiderChestPrefab;
        public GameObject SpiderCyclePrefab;
        public GameObject SpiderMotherPrefab;
        public GameObject SpiderPrefab;
        public GameObject SpiderTowerPrefab;
        public GameObject StonePrefab;
        public GameObject SurikenPrefab;
        public GameObject ThrowingKnifePrefab;
        public GameObject TortoisePrefab;
        public GameObject TowerPrefab;
        public GameObject TransportSeatPrefab;
        public GameObject TrapPrefab;
        public GameObject TreePrefab;
        public GameObject WebBallPrefab;
        public GameObject WebTrapPrefab;
        public GameObject WerewolfPrefab;
        public GameObject WhiteBearPrefab;
        public GameObject WolfPrefab;
        public GameObject WolfUnitPrefab;
        public GameObject WoodDoorPrefab;
        public GameObject WoodMinePrefab;
        public GameObject WoodSpikesPrefab;
        public GameObject WoodWallPrefab;
        public GameObject ZombiePrefab;
        public GameObject SpiderCocoonPrefab;
        public GameObject ScaffoldPrefab;
        public GameObject SmelterPrefab;
        public GameObject PortalPrefab;
        public GameObject StoneArcherTowerPrefab;
        public GameObject SixCarPrefab;
        /// <summary>
        /// Used like the other prefab fields, for the pool with id PremiumRepairBoxMemoryPool.
        /// </summary>
        public GameObject PremiumRepairBox;
        public GameObject ForeignHeartStonePrefab;
        public GameObject BallPrefab;

        /// <summary>
        /// Initial size passed to every pool. InstallBindings overwrites it with 0 before any pool
        /// is bound, so neither the default of 5 nor an inspector value reaches WithInitialSize.
        /// </summary>
        public int LowCountWarmUp = 5;

        /// <summary>
        /// Steps run in a fixed order: signal, service singletons, then pools. LowCountWarmUp must
        /// be reset before the pool loop reads it, and parent lookup sees only the scene objects
        /// that exist at the moment installation runs.
        /// </summary>
        public override void InstallBindings()
        {
            // With 0 here, no prefab is instantiated during installation; each pool creates an
            // entity only when asked for one while it has none spare.
            LowCountWarmUp = 0;
            // Declares EntityWillBeRemovedSignal on the container's signal bus, so code injected
            // with the bus can fire it and subscribe to it.
            Container.DeclareSignal<EntityWillBeRemovedSignal>();

            // EntityFactory is bound without NonLazy, so it is built only when first resolved.
            // That still happens at startup, because the non-lazy PrefabFactoryEntityProvider
            // below takes it in its constructor.
            Container.BindInterfacesAndSelfTo<EntityFactory>().AsSingle();
            // BindInterfacesAndSelfTo registers the class under its own type and each interface it
            // implements, and AsSingle makes all those contracts share one instance; NonLazy
            // builds it when the container starts instead of on first request.
            Container.BindInterfacesAndSelfTo<EntityManager>().AsSingle().NonLazy();
            // EntityLoader is likewise created at container start and resolvable by its own type
            // and its interfaces.
            Container.BindInterfacesAndSelfTo<EntityLoader>().AsSingle().NonLazy();
            // Requests for IEntityProvider receive this factory-backed provider, whose loads
            // complete at once.
            Container.BindInterfacesAndSelfTo<PrefabFactoryEntityProvider>().AsSingle().NonLazy();


            // Pairs each prefab with the pool id it is registered under; the id string also names
            // the scene object that parents that pool's instances. Ids are matched exactly, so a
            // consumer must use the spelling here, such as SnowballTowerMemoryPool for
            // SnowBallTowerPrefab.
            var prefabs = new List<Tuple<GameObject, string>>
            {
                Tuple.Create(ItemPrefab, "ItemMemoryPool"),
                Tuple.Create(TreePrefab, "TreeMemoryPool"),
                Tuple.Create(StonePrefab, "StoneMemoryPool"),
                Tuple.Create(GoldStonePrefab, "GoldStoneMemoryPool"),
                Tuple.Create(ArrowPrefab, "ArrowMemoryPool"),
                Tuple.Create(HookPrefab, "HookMemoryPool"),
                Tuple.Create(WoodDoorPrefab, "WoodDoorMemoryPool"),
                Tuple.Create(TrapPrefab, "TrapMemoryPool"),
                Tuple.Create(TowerPrefab, "TowerMemoryPool"),
                Tuple.Create(HeartstonePrefab, "HeartstoneMemoryPool"),
                Tuple.Create(WerewolfPrefab, "WerewolfMemoryPool"),
                Tuple.Create(BearPrefab, "BearMemoryPool"),

                Tuple.Create(FireballPrefab, "FireballMemoryPool"),
                Tuple.Create(FirePrefab, "FireMemoryPool"),
                Tuple.Create(PowderPrefab, "PowderMemoryPool"),

                Tuple.Create(BarrelPrefab, "BarrelMemoryPool"),
                Tuple.Create(FarmPrefab, "FarmMemoryPool"),
                Tuple.Create(ChickenFarmPrefab, "ChickenFarmMemoryPool"),
                Tuple.Create(PlatformPrefab, "PlatformMemoryPool"),
                Tuple.Create(ChestPrefab, "ChestMemoryPool"),
                Tuple.Create(ArcherTowerPrefab, "ArcherTowerMemoryPool"),
                Tuple.Create(FireWatcherTowerPrefab, "FireWatcherTowerMemoryPool"),
                Tuple.Create(KnightMannequinPrefab, "KnightMannequinMemoryPool"),
                Tuple.Create(LampPrefab, "LampMemoryPool"),
                Tuple.Create(NightmarePrefab, "NightmareMemoryPool"),
                Tuple.Create(PrivateChestPrefab, "PrivateChestMemoryPool"),
                Tuple.Create(CarPrefab, "CarMemoryPool"),
                Tuple.Create(TransportSeatPrefab, "TransportSeatMemoryPool"),

                Tuple.Create(BonfirePrefab, "BonfireMemoryPool"),

                // snow
                Tuple.Create(SnowStonePrefab, "SnowStoneMemoryPool"),
                Tuple.Create(SnowGoldStonePrefab, "SnowGoldStoneMemoryPool"),
                Tuple.Create(SnowTreePrefab, "SnowTreeMemoryPool"),
                Tuple.Create(IcePrefab, "IceMemoryPool"),
                Tuple.Create(WhiteBearPrefab, "WhiteBearMemoryPool"),
                Tuple.Create(MotorcyclePrefab, "MotorcycleMemoryPool"),
                Tuple.Create(FireballTowerPrefab, "FireballTowerMemoryPool"),
                Tuple.Create(DiamondDoorPrefab, "DiamondDoorMemoryPool"),
                Tuple.Create(SecretChestPrefab, "SecretChestMemoryPool"),
                Tuple.Create(ThrowingKnifePrefab, "ThrowingKnifeMemoryPool"),
                Tuple.Create(RepairBoxPrefab, "RepairBoxMemoryPool"),
                Tuple.Create(BoomerangPrefab, "BoomerangMemoryPool"),
                Tuple.Create(PumpkinLampPrefab, "PumpkinLampMemoryPool"),
                Tuple.Create(DarkBoomerangPrefab, "DarkBoomerangMemoryPool"),
                Tuple.Create(DarkThrowingKnifePrefab, "DarkThrowingKnifeMemoryPool"),
                Tuple.Create(HedgehogPrefab, "HedgehogMemoryPool"),
                Tuple.Create(SnowMobilePrefab, "SnowMobileMemoryPool"),
                Tuple.Create(ScooterPrefab, "ScooterMemoryPool"),
                Tuple.Create(PoliceCarPrefab, "PoliceCarMemoryPool"),
                Tuple.Create(MotorcycleWithCarrycotPrefab, "MotorcycleWithCarrycotMemoryPool"),

                Tuple.Create(GoldMinePrefab, "GoldMineMemoryPool"),
                Tuple.Create(RockMinePrefab, "RockMineMemoryPool"),
                Tuple.Create(PlayerPrefab, "PlayerMemoryPool"),
                Tuple.Create(FloorPrefab, "FloorMemoryPool"),
                Tuple.Create(WoodWallPrefab, "WoodWallMemoryPool"),
                Tuple.Create(DiamondWallPrefab, "DiamondWallMemoryPool"),
                Tuple.Create(GoldWallPrefab, "GoldWallMemoryPool"),
                Tuple.Create(RockWallPrefab, "RockWallMemoryPool"),
                Tuple.Create(ArcherMannequinPrefab, "ArcherMannequinMemoryPool"),
                Tuple.Create(BoostPadPrefab, "BoostPadMemoryPool"),
                Tuple.Create(DiamondPrefab, "DiamondMemoryPool"),
                Tuple.Create(SpiderPrefab, "SpiderMemoryPool"),
                Tuple.Create(ArcherPrefab, "ArcherMemoryPool"),
                Tuple.Create(GuardArcherPrefab, "GuardArcherMemoryPool"),
                Tuple.Create(MercenaryPrefab, "MercenaryMemoryPool"),
                Tuple.Create(GuardPrefab, "GuardMemoryPool"),
                Tuple.Create(WallBreakerPrefab, "WallBreakerMemoryPool"),
                Tuple.Create(CowPrefab, "CowMemoryPool"),
                Tuple.Create(BatPrefab, "BatMemoryPool"),
                Tuple.Create(ZombiePrefab, "ZombieMemoryPool"),
                Tuple.Create(WolfUnitPrefab, "WolfUnitMemoryPool"),
                Tuple.Create(Shadow1Prefab, "Shadow1MemoryPool"),
                Tuple.Create(Shadow2Prefab, "Shadow2MemoryPool"),
                Tuple.Create(Shadow1UnitPrefab, "Shadow1UnitMemoryPool"),
                Tuple.Create(Shadow2UnitPrefab, "Shadow2UnitMemoryPool"),
                Tuple.Create(ChickenPrefab, "ChickenMemoryPool"),
                Tuple.Create(PigPrefab, "PigMemoryPool"),
                Tuple.Create(HomeChickenPrefab, "HomeChickenMemoryPool"),
                Tuple.Create(HomePigPrefab, "HomePigMemoryPool"),
                Tuple.Create(HomePigSmallPrefab, "HomePigSmallMemoryPool"),
                Tuple.Create(HomeChickenSmallPrefab, "HomeChickenSmallMemoryPool"),
                Tuple.Create(WolfPrefab, "WolfMemoryPool"),
                Tuple.Create(PenguinPrefab, "PenguinMemoryPool"),
                Tuple.Create(RabbitPrefab, "RabbitMemoryPool"),
                Tuple.Create(RedSpiderPrefab, "RedSpiderMemoryPool"),
                Tuple.Create(SkeletonPrefab, "SkeletonMemoryPool"),
                Tuple.Create(SpectatorPrefab, "SpectatorMemoryPool"),
                Tuple.Create(WoodSpikesPrefab, "WoodSpikesMemoryPool"),
                Tuple.Create(WoodMinePrefab, "WoodMineMemoryPool"),
                Tuple.Create(SnowManPrefab, "SnowManMemoryPool"),
                Tuple.Create(SnowBallPrefab, "SnowBallMemoryPool"),
                Tuple.Create(GoldenDoorPrefab, "GoldenDoorMemoryPool"),
                Tuple.Create(SantaPrefab, "SantaMemoryPool"),
                Tuple.Create(MagicBallPrefab, "MagicBallMemoryPool"),
                Tuple.Create(SnowBallTowerPrefab, "SnowballTowerMemoryPool"),
                Tuple.Create(DecorativeFloor1Prefab, "DecorativeFloor1MemoryPool"),
                Tuple.Create(GiftBoxPrefab, "GiftBoxMemoryPool"),
                Tuple.Create(HolidayTreePrefab, "HolidayTreeMemoryPool"),
                Tuple.Create(BigHolidayTreePrefab, "BigHolidayTreeMemoryPool"),
                Tuple.Create(HolidayTreeBuildingPrefab, "HolidayTreeBuildingMemoryPool"),
                Tuple.Create(DecorativeFloor2Prefab, "DecorativeFloor2MemoryPool"),
                Tuple.Create(DecorativeFloor3Prefab, "DecorativeFloor3MemoryPool"),
                Tuple.Create(DecorativeFloor4Prefab, "DecorativeFloor4MemoryPool"),
                Tuple.Create(DecorativeFloor5Prefab, "DecorativeFloor5MemoryPool"),
                Tuple.Create(CactusPrefab, "CactusMemoryPool"),
                Tuple.Create(FurnacePrefab, "FurnaceMemoryPool"),
                Tuple.Create(DesertBushPrefab, "DesertBushMemoryPool"),
                Tuple.Create(FreeChestPrefab, "FreeChestMemoryPool"),
                Tuple.Create(MolochPrefab, "MolochMemoryPool"),
                Tuple.Create(TortoisePrefab, "TortoiseMemoryPool"),
                Tuple.Create(BuffaloPrefab, "BuffaloMemoryPool"),
                Tuple.Create(SurikenPrefab, "SurikenMemoryPool"),
                Tuple.Create(CactusWallPrefab, "CactusWallMemoryPool"),
                Tuple.Create(FreezerPrefab, "FreezerMemoryPool"),
                Tuple.Create(BlackChestPrefab, "BlackChestMemoryPool"),
                Tuple.Create(WebBallPrefab, "WebBallMemoryPool"),
                Tuple.Create(WebTrapPrefab, "WebTrapMemoryPool"),
                Tuple.Create(SpiderTowerPrefab, "SpiderTowerMemoryPool"),
                Tuple.Create(SpiderChestPrefab, "SpiderChestMemoryPool"),
                Tuple.Create(SpiderCyclePrefab, "SpiderCycleMemoryPool"),
                Tuple.Create(SpiderMotherPrefab, "SpiderMotherMemoryPool"),
                Tuple.Create(SpiderCocoonPrefab, "SpiderCocoonMemoryPool"),
                Tuple.Create(ScaffoldPrefab, "ScaffoldMemoryPool"),
                Tuple.Create(SmelterPrefab, "SmelterMemoryPool"),
                Tuple.Create(PortalPrefab, "PortalMemoryPool"),
                Tuple.Create(StoneArcherTowerPrefab, "StoneArcherTowerMemoryPool"),
                Tuple.Create(SixCarPrefab, "SixCarMemoryPool"),
                Tuple.Create(PremiumRepairBox, "PremiumRepairBoxMemoryPool"),
                Tuple.Create(ForeignHeartStonePrefab, "ForeignHeartStoneMemoryPool"),
                Tuple.Create(BallPrefab, "BallMemoryPool")
            };

            // One pool binding per list entry. The foreach variable is fresh on each iteration,
            // and parent is declared inside the loop, so every FromMethod lambda keeps its own
            // prefab and parent rather than the last ones in the list.
            foreach (var prefab in prefabs)
            {
                // GameObject.Find returns only active objects, so an inactive object with this
                // name is not reused and a second one is created. Reusing an active same-named
                // object keeps one container per pool id.
                var parent = GameObject.Find(prefab.Item2);
                if (parent == null)
                {
                    // The new empty GameObject is created in the active scene during installation
                    // and becomes the parent of every instance this pool creates.
                    parent = new GameObject(prefab.Item2);
                }
                // Every pool has the same BaseEntity and BaseEntityMemoryPool types and differs
                // only by id, so an injection site must name the id to get a given pool.
                // WithInitialSize receives 0 here, and WithMaxSize(300) is the Zenject size limit
                // applied to each pool separately, not to all pools together.
                Container
                    .BindMemoryPool<BaseEntity, BaseEntityMemoryPool>()
                    .WithId(prefab.Item2)
                    .WithInitialSize(LowCountWarmUp)
                    .WithMaxSize(300)
                    .FromMethod(di =>
                    {
                        // Runs whenever the pool needs a new item: clones the prefab under the
                        // pool's parent and returns its BaseEntity component. If the prefab has no
                        // BaseEntity, GetComponent returns null.
                        return Instantiate(prefab.Item1, parent.transform).GetComponent<BaseEntity>();
                    });
            }
        }
    }
}
