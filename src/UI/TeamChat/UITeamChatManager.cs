/*
 * Shows incoming team chat messages as a stack of pooled lines, newest at index 0 and each index
 * 40 units lower. The constructor subscribes to team chat messages and Dispose unsubscribes. Each
 * message is pushed with a colour picked from the game settings' skin colours, and new lines slide
 * in from the right. Tick removes expired lines and trims the list to 15.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Game.Systems.GameSettingsSystem;
using UnityEngine;
using Zenject;

namespace Game.UI.TeamChat
{
    public class UITeamChatManager : ITickable, IDisposable
    {
        private readonly List<UITeamChatItem> _currentItems = new List<UITeamChatItem>();

        private readonly Managers.ConnectionManager.ConnectionManager _connectionManager;
        private readonly GameSettingsSystem _gameSettingsSystem;
        private readonly UITeamChatItem.Pool _itemPool;

        public UITeamChatManager(UITeamChatItem.Pool itemPool, Managers.ConnectionManager.ConnectionManager connectionManager,
            GameSettingsSystem gameSettingsSystem)
        {
            _itemPool = itemPool;
            _connectionManager = connectionManager;
            _gameSettingsSystem = gameSettingsSystem;
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.TeamChatMessage, OnTeamChatMessage);
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.TeamChatMessage, OnTeamChatMessage);
        }

        public void Tick()
        {
            foreach (var item in _currentItems)
            {
                if (!(item.GetTimeout() <= 0)) continue;

                // Only one expired line is despawned per frame. The break ends the foreach right
                // after Remove, because continuing over a changed list would throw.
                _itemPool.Despawn(item);
                _currentItems.Remove(item);

                break;
            }

            // Caps the stack at 15 lines by dropping the last entry, which is the oldest because
            // new lines go in at index 0. Only one line is dropped per frame, so a list of 17
            // takes two ticks to get back to 15.
            if (_currentItems.Count > 15)
            {
                var oldest = _currentItems[_currentItems.Count - 1];

                _itemPool.Despawn(oldest);
                _currentItems.Remove(oldest);
            }
            
        }

        private void OnTeamChatMessage(ServerDefinitions.NetworkMessage obj)
        {
            var message = (TeamChatMessage) obj.Content;
            // An index at or past the end of SkinColors falls back to white. For example, with 4
            // colours, index 4 gives white.
            var color = _gameSettingsSystem.SkinColors.Length > message.PrimaryColorIdx
                ? _gameSettingsSystem.SkinColors[message.PrimaryColorIdx]
                : Color.white;
            PushNotify(message.Nickname, message.Message, color);
        }

        public void PushNotify(string nickname, string message, Color color)
        {
            var item = _itemPool.Spawn(nickname, message, color);
            _currentItems.Insert(0, item);
            
            // Starts 100 units right of its slot, so the SoftRealign tween slides it in sideways.
            item.GetRectTransform().anchoredPosition = new Vector2(100, 0);
            SoftRealign();
        }

        public void ForceRealign()
        {
            for (var i = 0; i < _currentItems.Count; i++)
            {
                _currentItems[i].GetRectTransform().anchoredPosition = Vector2.down * 40 * i;
            }
        }

        public void SoftRealign()
        {
            for (var i = 0; i < _currentItems.Count; i++)
            {
                var item = _currentItems[i];
                item.GetRectTransform().DOAnchorPosY(-40 * i, 0.3f);
                item.GetRectTransform().DOAnchorPosX(0, 0.3f);

            }
        }
    }
}
