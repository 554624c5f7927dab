/*
 * Shows a popup for each unlocked building or craft recipe, one after another. Unlock signals add
 * types to two queues, and a single coroutine drains them. The popup fades in, holds, and fades
 * out for each entry. The _unlocking flag keeps a second coroutine from starting while one runs.
 * OnEnable clears the flag because disabling the object stops its coroutines, so the flag could
 * otherwise stay set.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Game.Managers.BuildingManager;
using Game.Managers.CraftManager;
using Game.Managers.SpriteAtlasManager;
using Game.Systems.LocalizationSystem;
using Game.UI.UnlockedRecipe.Signals;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.UnlockedRecipe
{
	public class UIUnlockedRecipe : MonoBehaviour
	{
		/// <summary>
		/// Pending building unlocks. While the loop runs, these are shown before any pending items.
		/// </summary>
		private readonly Queue<ServerDefinitions.EntityType> _entityList = new Queue<ServerDefinitions.EntityType>();
		private readonly Queue<ServerDefinitions.ItemType> _itemList = new Queue<ServerDefinitions.ItemType>();

		[SerializeField] private Image _recipeImage;
		[SerializeField] private TextMeshProUGUI _recipeHeaderText;
		private CanvasGroup _canvasGroup;
		private BuildingConfiguration _buildingConfiguration;
		private CraftConfiguration _craftConfiguration;
		private LocalizationSystem _localizationSystem;
		private SpriteLoader _spriteLoader;

		private SignalBus _signalBus;
		/// <summary>
		/// Kept so OnDestroy can stop the running sequence.
		/// </summary>
		private Coroutine _unlockedCoroutine;

		/// <summary>
		/// True while Unlocking runs; checked by StartUnlocking and OnDestroy.
		/// </summary>
		private bool _unlocking;

		[Inject]
		public void Construct(SignalBus signalBus, SpriteLoader spriteLoader, BuildingConfiguration buildingConfiguration,
			CraftConfiguration craftConfiguration, LocalizationSystem localizationSystem)
		{
			_buildingConfiguration = buildingConfiguration;
			_craftConfiguration = craftConfiguration;
			_localizationSystem = localizationSystem;
			_signalBus = signalBus;
			_spriteLoader = spriteLoader;
			_signalBus?.Subscribe<BuildingUnlockedSignal>(OnBuildingUnlocked);
			_signalBus?.Subscribe<CraftUnlockedSignal>(OnCraftUnlocked);

			_canvasGroup = GetComponent<CanvasGroup>();
			// The popup starts invisible; only Fade shows it.
			_canvasGroup.alpha = 0;
		}

		/// <summary>
		/// The canvas-group check skips the first enable before injection. Queued unlocks resume
		/// when the object is re-enabled.
		/// </summary>
		private void OnEnable()
		{
			if (_canvasGroup != null)
			{
				_unlocking = false;
				StartUnlocking();
			}
		}

		/// <summary>
		/// The activeInHierarchy check matters because a coroutine cannot be started on an inactive
		/// object. Unlocks queued meanwhile wait for the next enable.
		/// </summary>
		private void StartUnlocking()
		{
			if (!_unlocking && gameObject.activeInHierarchy)
			{
				_unlockedCoroutine = StartCoroutine(Unlocking());
			}
		}


		/// <summary>
		/// Unlocks arriving while this object is inactive are dropped, not queued.
		/// </summary>
		private void OnBuildingUnlocked(BuildingUnlockedSignal signal)
		{
			if (!gameObject.activeSelf)
			{
				return;
			}

			_entityList.Enqueue(signal.BuildingUnlocked);
			StartUnlocking();
		}

		private void OnCraftUnlocked(CraftUnlockedSignal signal)
		{
			if (!gameObject.activeSelf)
			{
				return;
			}

			_itemList.Enqueue(signal.ItemUnlocked);
			StartUnlocking();
		}

		private IEnumerator Unlocking()
		{
			_unlocking = true;
			// Each pass takes one entry, checking buildings first. Entries without a definition
			// are skipped without waiting, so the loop moves straight to the next one.
			while (_entityList.Count > 0 || _itemList.Count > 0)
			{
				if (_entityList.Count > 0)
				{
					var entityType = _entityList.Dequeue();
					var buildingDef = _buildingConfiguration.GetBuildingDefinition(entityType);
					if (buildingDef != null)
					{
						// The icon is looked up by the lower-cased enum name in the entities
						// atlas.
						_recipeImage.sprite = _spriteLoader.GetSpriteFromAtlas("EntitiesIcons", entityType.ToString().ToLower());
						_recipeHeaderText.text = _localizationSystem._(buildingDef.Header);
						yield return Fade();
					}
				}
				else if (_itemList.Count > 0)
				{
					var itemType = _itemList.Dequeue();
					var craftDef = _craftConfiguration.GetDefinition(itemType);
					if (craftDef != null)
					{
						_recipeImage.sprite = _spriteLoader.GetSpriteFromAtlas("Inventory", itemType.ToString().ToLower());
						_recipeHeaderText.text = _localizationSystem._(craftDef.Header);
						yield return Fade();
					}
				}
			}

			_unlocking = false;
		}

		/// <summary>
		/// One entry takes 4 seconds: 0.8 seconds of fade-in, a 2.5-second hold, and 0.7 seconds of
		/// fade-out. The waits match the tween lengths, so the next entry starts fully hidden.
		/// </summary>
		private IEnumerator Fade()
		{
			_canvasGroup.DOFade(1, 0.8f);
			yield return new WaitForSeconds(0.8f);
			yield return new WaitForSeconds(2.5f);
			_canvasGroup.DOFade(0, 0.7f);
			yield return new WaitForSeconds(0.7f);
		}

		private void OnDestroy()
		{
			_signalBus?.Unsubscribe<BuildingUnlockedSignal>(OnBuildingUnlocked);
			_signalBus?.Unsubscribe<CraftUnlockedSignal>(OnCraftUnlocked);

			if (_unlocking)
			{
				StopCoroutine(_unlockedCoroutine);
			}
		}
	}
}
