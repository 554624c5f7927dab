/*
 * Binds the unit label factory so each created label comes from the injected prefab. New labels
 * are placed under the game canvas's "WorldSpace/UIName" child.
 */
using Game.UI.GameCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.UnitLevel
{
	public class UIUnitLevelInstaller : Installer<UIUnitLevelInstaller>
	{
		[Inject] public GameObject UINamePrefab;

		public override void InstallBindings()
		{
			Container.BindFactory<Managers.EntityManager.Entities.IEntity, UIUnitLevel, UIUnitLevel.Factory>()
				.FromComponentInNewPrefab(UINamePrefab)
				.UnderTransform((x) => x.Container.Resolve<UIGameCanvas>().transform.Find("WorldSpace/UIName"));
		}
	}
}
