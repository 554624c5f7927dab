/*
 * Keeps at most one chat label per entity id and retires each label by timeout or when its entity
 * goes away. Show spawns a label or refreshes an existing one and resets its timer. Tick counts
 * the timers down, and LateTick moves each label to its entity's name position or despawns it if
 * the entity is gone. An entity-removal signal also despawns that entity's label. Every removal
 * path both despawns the label and deletes the dictionary entry, so the dictionary only holds live
 * labels.
 */
using System;
using System.Collections.Generic;
using Game.Managers.EntityManager;
using Game.UI.Name;
using UnityEngine;
using Zenject;

namespace Game.UI.UIChatMessage
{
	public class UIChatMessageManager : ITickable, ILateTickable, IDisposable
	{
		/// <summary>
		/// Maps an entity id to the label currently shown for it.
		/// </summary>
		private readonly Dictionary<ulong, UIChatMessage> _currentMessages = new Dictionary<ulong, UIChatMessage>();
		private readonly UIChatMessage.Pool _chatMessagePool;
		private readonly DiContainer _container;
		private readonly SignalBus _signalBus;

		private EntityManager _entityManager;
		/// <summary>
		/// Seconds a message stays visible after each Show.
		/// </summary>
		private readonly float _timeout = 7f;

		/// <summary>
		/// Reused list of ids to drop, so LateTick does not allocate every frame. Removal happens
		/// after the loop because changing a dictionary while enumerating it throws.
		/// </summary>
		private readonly List<ulong> _tmpRemoveQueue = new List<ulong>();

		public UIChatMessageManager(UIChatMessage.Pool chatMessagePool, DiContainer container, SignalBus signalBus)
		{
			_signalBus = signalBus;
			_chatMessagePool = chatMessagePool;
			_container = container;
			_signalBus.Subscribe<EntityWillBeRemovedSignal>(OnEntityRemoved);
		}

		public void Dispose()
		{
			_signalBus.Unsubscribe<EntityWillBeRemovedSignal>(OnEntityRemoved);
		}

		/// <summary>
		/// Runs after the frame's updates so labels follow entity positions from the same frame.
		/// The entity manager is resolved on first use instead of in the constructor.
		/// </summary>
		public void LateTick()
		{
			if (_entityManager == null)
			{
				_entityManager = _container.Resolve<EntityManager>();
			}

			_tmpRemoveQueue.Clear();
			foreach (var kv in _currentMessages)
			{
				var entity = _entityManager.GetById(kv.Key);
				if (entity != null)
				{
					// Entities that do not provide a name position put the label at the projection
					// of the world origin.
					kv.Value.SetRelativePosition((entity as INamePositionProvider)?.GetNamePosition() ?? Vector3.zero);
				}
				else
				{
					_tmpRemoveQueue.Add(kv.Key);
				}
			}

			foreach (var id in _tmpRemoveQueue)
			{
				_chatMessagePool.Despawn(_currentMessages[id]);
				_currentMessages.Remove(id);
			}
		}

		/// <summary>
		/// For example, a label shown with 7 seconds at 60 frames per second is removed after about
		/// 420 frames, once its timeout drops below zero.
		/// </summary>
		public void Tick()
		{
			if (_currentMessages.Count > 0)
			{
				var removeQueue = new List<ulong>();
				foreach (var kv in _currentMessages)
				{
					kv.Value.Timeout -= Time.deltaTime;
					if (kv.Value.Timeout < 0)
					{
						removeQueue.Add(kv.Key);
					}
				}

				foreach (var id in removeQueue)
				{
					_chatMessagePool.Despawn(_currentMessages[id]);
					_currentMessages.Remove(id);
				}
			}
		}

		/// <summary>
		/// Ignores ids that have no label, so unrelated entity removals are harmless.
		/// </summary>
		private void OnEntityRemoved(EntityWillBeRemovedSignal signal)
		{
			if (_currentMessages.ContainsKey(signal.Id))
			{
				_chatMessagePool.Despawn(_currentMessages[signal.Id]);
				_currentMessages.Remove(signal.Id);
			}
		}

		/// <summary>
		/// A repeated message for the same id reuses the label: its text is replaced and the timer
		/// restarts at the full timeout.
		/// </summary>
		public void Show(ulong id, string message)
		{
			if (_currentMessages.ContainsKey(id))
			{
				_currentMessages[id].Reinitialize(message);
				_currentMessages[id].Timeout = _timeout;
			}
			else
			{
				_currentMessages.Add(id, _chatMessagePool.Spawn(message));
				_currentMessages[id].Timeout = _timeout;
			}
		}
	}
}
