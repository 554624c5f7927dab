/*
 * Shows the leaderboard as a fixed set of child rows driven by two server messages. Leaderboard
 * messages fill up to the first three rows and hide unused rows; with four or more rows, the last
 * one is left alone. LeaderboardRank messages show or hide that last row with the local player's
 * own rank. A row is green when it is the local player or a teammate, and the entity manager is
 * resolved from the container on the first message.
 */
using Game.Managers.ConnectionManager;
using Game.Managers.EntityManager;
using Game.Managers.TeamManager;
using Game.UI.Windows.Interfaces;
using ServerDefinitions;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.LeaderboardWindow
{
    public class UILeaderboardWindow : MonoBehaviour, IWindow
    {
        ConnectionManager _connectionManager;
        DiContainer _diContainer;
        EntityManager _entityManager;
        UILeaderboardListItem[] _items;
        TeamManager _teamManager;

        public void Show(params object[] args)
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public bool IsShowing()
        {
            return gameObject.activeSelf;
        }

        [Inject]
        public void Construct(ConnectionManager connectionManager, WindowManager windowManager,
            DiContainer diContainer, TeamManager teamManager)
        {
            _teamManager = teamManager;
            _diContainer = diContainer;
            _connectionManager = connectionManager;
            _connectionManager.ListenMessage(MessageType.Leaderboard, OnLeaderboardReplicated);
            _connectionManager.ListenMessage(MessageType.LeaderboardRank, OnLeaderboardRank);

            // Rows are collected once here and start hidden, and the last row collected is the one
            // used for the local player's rank.
            _items = GetComponentsInChildren<UILeaderboardListItem>();
            foreach (var i in _items)
            {
                i.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Ranks 0 to 2 already appear among the top three rows, so the extra row is shown only
        /// from rank 3 upward and only while a local player entity exists. Rank 3 is displayed as
        /// "4." because SetData adds one.
        /// </summary>
        void OnLeaderboardRank(NetworkMessage obj)
        {
            GetEntityManager();
            var msg = (LeaderboardRank)obj.Content;
            if (msg.Rank > 2 && _entityManager.PlayerEntity != null)
            {
                _items[_items.Length - 1].gameObject.SetActive(true);
                _items[_items.Length - 1].SetData((int)msg.Rank, true, msg.Nickname, msg.Score);
            }
            else
            {
                _items[_items.Length - 1].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Resolves the entity manager from the container only on the first call and reuses it
        /// afterwards.
        /// </summary>
        void GetEntityManager()
        {
            if (_entityManager == null)
                _entityManager = _diContainer.Resolve<EntityManager>();
        }

        void OnLeaderboardReplicated(NetworkMessage obj)
        {
            GetEntityManager();
            var msg = (Leaderboard)obj.Content;
            for (int i = 0; i < _items.Length; i++)
            {
                // Caps the top list at three entries even if the message carries more.
                int count = msg.Ids.Count > 3 ? 3 : msg.Ids.Count;
                if (i < count)
                {
                    _items[i].gameObject.SetActive(true);
                    _items[i].SetData(i, _entityManager.Id == msg.Ids[i] || _teamManager.IsInMyTeam(msg.Ids[i]),
                        msg.Names[i], msg.Scores[i]);
                }
                else if (i < _items.Length - 1)
                {
                    _items[i].gameObject.SetActive(false);
                }
            }
        }

        void OnDestroy()
        {
            _connectionManager?.UnlistenMessage(MessageType.Leaderboard, OnLeaderboardReplicated);
            _connectionManager?.UnlistenMessage(MessageType.LeaderboardRank, OnLeaderboardRank);
        }
    }
}
