/*
 * Zenject installer asset that registers the hat factory and one memory pool per hat prefab. Each
 * pool is bound under a string id, creates one instance up front and holds at most ten. It
 * instantiates its prefab as a child of a holder GameObject named after the pool id, so pooled
 * hats of each kind are grouped under their own scene object. The prefab fields are serialized on
 * the asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Hats
{
    [CreateAssetMenu(fileName = "HatsInstaller", menuName = "Installers/HatsInstaller")]
    public class HatsInstaller : ScriptableObjectInstaller<HatsInstaller>
    {
		public GameObject BaseballHatPrefab;
		public GameObject BearHatPrefab;
		public GameObject BoneHatPrefab;
		public GameObject BushHatPrefab;
		public GameObject CactusHatPrefab;
		public GameObject CrownHatPrefab;
		public GameObject DruidHatPrefab;
		public GameObject FurHatPrefab;
		public GameObject JasonHatPrefab;
		public GameObject LampHatPrefab;
		public GameObject MagicHatPrefab;
		public GameObject MedicineHatPrefab;
		public GameObject NightmareHatPrefab;
		public GameObject PilotHatPrefab;
		public GameObject PropellerHatPrefab;
		public GameObject PumpkinHatPrefab;
		public GameObject RocketHatPrefab;
		public GameObject SantaHatPrefab;
		public GameObject ShooterHatPrefab;
		public GameObject SonicHatPrefab;
		public GameObject SpeedHatPrefab;
		public GameObject SpikeHatPrefab;
		public GameObject TechHatPrefab;
		public GameObject ThiefHatPrefab;
		public GameObject TouristHatPrefab;
		public GameObject VampireHatPrefab;
		public GameObject SpiderHatPrefab;
		public GameObject PinkShooterHatPrefab;
		public GameObject CowHatPrefab;
		/// <summary>
		/// Number of hats each pool creates up front; every pool uses this value.
		/// </summary>
		private readonly int _initialSize = 1;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<HatsFactory>().AsSingle();

            // Each entry pairs a prefab with the id its pool is bound under. These strings are the
            // only link between a hat kind and its pool, so code that resolves a pool by id must
            // use exactly the same text.
            var hatPrefabs = new List<Tuple<GameObject, string>>
            {
                Tuple.Create(PropellerHatPrefab, "PropellerHatMemoryPool"),
                Tuple.Create(BushHatPrefab, "BushHatMemoryPool"),
                Tuple.Create(SpeedHatPrefab, "SpeedHatMemoryPool"),
                Tuple.Create(LampHatPrefab, "LampHatMemoryPool"),
                Tuple.Create(NightmareHatPrefab, "NightmareHatMemoryPool"),
                Tuple.Create(FurHatPrefab, "FurHatMemoryPool"),
                Tuple.Create(BoneHatPrefab, "BoneHatMemoryPool"),
                Tuple.Create(SpikeHatPrefab, "SpikeHatMemoryPool"),
                Tuple.Create(CrownHatPrefab, "CrownHatMemoryPool"),
                Tuple.Create(DruidHatPrefab, "DruidHatMemoryPool"),
                Tuple.Create(VampireHatPrefab, "VampireHatMemoryPool"),
                Tuple.Create(BearHatPrefab, "BearHatMemoryPool"),
                Tuple.Create(TechHatPrefab, "TechHatMemoryPool"),
                Tuple.Create(TouristHatPrefab, "TouristHatMemoryPool"),
                Tuple.Create(ThiefHatPrefab, "ThiefHatMemoryPool"),
                Tuple.Create(JasonHatPrefab, "JasonHatMemoryPool"),
                Tuple.Create(PumpkinHatPrefab, "PumpkinHatMemoryPool"),
                Tuple.Create(ShooterHatPrefab, "ShooterHatMemoryPool"),
                Tuple.Create(SonicHatPrefab, "SonicHatMemoryPool"),
                Tuple.Create(RocketHatPrefab, "RocketHatMemoryPool"),
                Tuple.Create(MedicineHatPrefab, "MedicineHatMemoryPool"),
                Tuple.Create(SantaHatPrefab, "SantaHatMemoryPool"),
                Tuple.Create(MagicHatPrefab, "MagicHatMemoryPool"),
                Tuple.Create(BaseballHatPrefab, "BaseballHatMemoryPool"),
                Tuple.Create(PilotHatPrefab, "PilotHatMemoryPool"),
                Tuple.Create(CactusHatPrefab, "CactusHatMemoryPool"),
                Tuple.Create(SpiderHatPrefab, "SpiderHatMemoryPool"),
                Tuple.Create(PinkShooterHatPrefab, "PinkShooterHatMemoryPool"),
                Tuple.Create(CowHatPrefab, "CowHatMemoryPool"),
            };

            foreach(var prefab in hatPrefabs)
            {
                // The holder object is created when InstallBindings runs, not when the pool first
                // fills. The lambda below captures both the holder and the loop's tuple, so each
                // pool keeps its own parent and prefab.
                var go = new GameObject(prefab.Item2);
                // FromMethod instantiates the prefab under the holder and returns its BaseHat via
                // GetComponent. The component must be on the prefab's root object, or the pool
                // receives null.
                Container.BindMemoryPool<BaseHat, HatMemoryPool>().WithId(prefab.Item2).
                    WithInitialSize(_initialSize).
                    WithMaxSize(10).
                    FromMethod(
                    di => UnityEngine.Object.Instantiate(prefab.Item1, go.transform).GetComponent<BaseHat>());
                }
        }
    }
}
