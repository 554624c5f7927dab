/*
 * Registers the chat message manager and the pool of chat labels with Zenject. Pooled labels are
 * created from an injected prefab under the game canvas.
 */
using Game.UI.GameCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.UIChatMessage
{
	public class UIChatMessageInstaller : Installer<UIChatMessageInstaller>
	{
		[Inject] public GameObject Prefab;

		public override void InstallBindings()
		{
			// NonLazy creates the manager when the container starts, so its signal subscription is
			// active before any message is shown.
			Container.BindInterfacesAndSelfTo<UIChatMessageManager>().AsSingle().NonLazy();
			// New pool instances are parented to the "WorldSpace/Chat" child of the game canvas.
			// That child is looked up by path at creation time.
			Container.BindMemoryPool<UIChatMessage, UIChatMessage.Pool>()
				.FromComponentInNewPrefab(Prefab)
				.UnderTransform((x) => x.Container.Resolve<UIGameCanvas>().transform.Find("WorldSpace/Chat"));
		}
	}
}
