/*
 * Shows general text notifications in a stacked list. They come from NotifySignal, fired by other
 * features, and from three server messages: system message, not enough items and item broken.
 * Every source ends in PushNotify, which spawns a pooled row with text and color, puts it at the
 * top and slides the stack into place. Tick returns expired rows to the pool. All subscriptions
 * are made in the constructor and undone in Dispose.
 */
using Game.UI.InventoryNotify;
using Game.Managers.ConnectionManager;
using Zenject;
using System;
using System.Collections.Generic;
using Game.Systems.LocalizationSystem;
using ServerDefinitions;
using UnityEngine;
using DG.Tweening;

namespace Game.UI.Notify
{
	public class UINotifyManager : ITickable, IDisposable
	{
		private readonly ConnectionManager _connectionManager;
		private readonly UINotifyItem.Pool _itemPool;
		private readonly LocalizationSystem _localizationSystem;
		private readonly List<UINotifyItem> _currentItems = new List<UINotifyItem>();
		private readonly NotifySignal _notifySignal;
		private readonly SignalBus _signalBus;

		public UINotifyManager(UINotifyItem.Pool itemPool, SignalBus signalBus, ConnectionManager connectionManager,
		    LocalizationSystem localizationSystem)
		{
			_itemPool = itemPool;
			_signalBus = signalBus;
			_connectionManager = connectionManager;
			_localizationSystem = localizationSystem;
			_signalBus.Subscribe<NotifySignal>(OnNotify);
			_connectionManager.ListenMessage(MessageType.RPCSystemMessage, OnSystemMessage);
			_connectionManager.ListenMessage(MessageType.RPCNotEnoughItem, OnNotEnoughItems);
			_connectionManager.ListenMessage(MessageType.RPCItemBroken, OnItemBroken);
		}

		public void Dispose()
		{
			_signalBus.Unsubscribe<NotifySignal>(OnNotify);
			_connectionManager.UnlistenMessage(MessageType.RPCSystemMessage, OnSystemMessage);
			_connectionManager.UnlistenMessage(MessageType.RPCNotEnoughItem, OnNotEnoughItems);
			_connectionManager.UnlistenMessage(MessageType.RPCItemBroken, OnItemBroken);
		}

		public void Tick()
		{
			// Only one expired row leaves per frame. The return after Remove stops the foreach,
			// which would throw if it went on over the changed list.
			foreach (var item in _currentItems)
			{
				if (item.GetTimeout() <= 0f)
				{
					_itemPool.Despawn(item);
					_currentItems.Remove(item);

					return;
				}
			}
		}

		private void OnItemBroken(NetworkMessage obj)
		{
			var message = obj.Content as RPCItemBroken;

			// The item name is localized from "item." plus the lower-case ItemType. It is passed
			// as an argument into the "ui.itembroken" text, which is shown in pale red.
			PushNotify(_localizationSystem._("ui.itembroken",
			        _localizationSystem._("item." + ((ItemType) message.ItemType).ToString().ToLower())),
			    new Color(1f, 0.9f, 0.9f));
		}

		private void OnNotEnoughItems(NetworkMessage obj)
		{
			var message = obj.Content as RPCNotEnoughItem;

			// Built like OnItemBroken, but from the "ui.notenoughitems" text.
			PushNotify(_localizationSystem._("ui.notenoughitems",
			        _localizationSystem._("item." + ((ItemType) message.ItemType).ToString().ToLower())),
			    new Color(1f, 0.9f, 0.9f));
		}

		private void OnSystemMessage(NetworkMessage obj)
		{
			// The server's message string is used as a localization key.
			var notify = ((RPCSystemMessage) obj.Content).Message;
			PushNotify(_localizationSystem._(notify), Color.white);
		}

		private void OnNotify(NotifySignal signal)
		{
			// The signal text is shown as given, without localization.
			PushNotify(signal.Notify, signal.Color);
		}

		public void PushNotify(string text, Color color)
		{
			var item = _itemPool.Spawn(text, color);
			_currentItems.Insert(0, item);
			// New rows start 100 units to the right and slide to x 0.
			item.GetRectTransform().anchoredPosition = new Vector2(100f, 0f);
			SoftRealign();
		}

		public void ForceRealign()
		{
			for (int j = 0; j < _currentItems.Count; j++)
			{
				// Snaps rows to the same slots as SoftRealign, without animation.
				_currentItems[j].GetRectTransform().anchoredPosition = Vector2.down * 40f * j;
			}
		}

		public void SoftRealign()
		{
			for (int j = 0; j < _currentItems.Count; j++)
			{
				var item = _currentItems[j];
				// Row j settles at y = -40*j within 0.3 s, so each new row pushes the older ones
				// down 40 units.
				item.GetRectTransform().DOAnchorPosY(-40 * j, 0.3f);
				item.GetRectTransform().DOAnchorPosX(0f, 0.3f);
			}
		}
	}
}
