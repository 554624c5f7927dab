/*
 * Holds the latest team navigation points and member entries pushed by the server. It also keeps
 * the map size from MapData, used to convert positions to and from the 0 to 1 range. Server
 * updates replace both lists and fire TeamNavigationUpdateSignal. Leaving a team clears the lists
 * locally and fires the same signal. Creating or removing a point only sends a message; the lists
 * change when the next navigation message arrives.
 */
using System;
using Game.Managers.ConnectionManager;
using UnityEngine;
using Zenject;

namespace Game.Managers.TeamManager
{
    public class TeamNavigationManager : IInitializable, IDisposable
    {
        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly SignalBus _signalBus;
        private readonly TeamManager _teamManager;
        
        /// <summary>
        /// Starts empty, so GetPoints and GetMembers return an empty list before the first message.
        /// </summary>
        private Google.Protobuf.Collections.RepeatedField<TeamNavigationPoint> _points = new
            Google.Protobuf.Collections.RepeatedField<TeamNavigationPoint>();
        
        private Google.Protobuf.Collections.RepeatedField<TeamNavigationMember> _members = new
            Google.Protobuf.Collections.RepeatedField<TeamNavigationMember>();
        
        /// <summary>
        /// Map size in tiles and the size of each tile. All four are zero until MapData arrives, so
        /// NormalizePoint then divides by zero and gives infinity or NaN.
        /// </summary>
        private int _width;
        private int _height;
        private int _tileWidth;
        private int _tileHeight;

        public TeamNavigationManager(ConnectionManager.ConnectionManager connectionManager, SignalBus signalBus, TeamManager teamManager)
        {
            _connectionManager = connectionManager;
            _signalBus = signalBus;
            _teamManager = teamManager;
        }

        public void Initialize()
        {
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.TeamNavigationData, OnTeamNavigationDataReceived);
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.MapData, OnMapDataReceived);

            _signalBus.Subscribe<TeamChangedSignal>(OnTeamChanged);
        }

        private void OnMapDataReceived(ServerDefinitions.NetworkMessage obj)
        {
            var mapData = obj.Content as MapData;
            _width = mapData.Width;
            _height = mapData.Height;
            _tileWidth = mapData.TileWidth;
            _tileHeight = mapData.TileHeight;
        }

        public Google.Protobuf.Collections.RepeatedField<TeamNavigationPoint> GetPoints()
        {
            return _points;
        }
        
        private void OnTeamNavigationDataReceived(ServerDefinitions.NetworkMessage obj)
        {
            var teamNavigationData = obj.Content as TeamNavigationData;
            // Replaces the list instances, so a list obtained earlier from GetPoints or GetMembers
            // keeps the old data. Callers must fetch again after the signal.
            _points = teamNavigationData.Points;
            _members = teamNavigationData.Members;
            _signalBus.Fire<TeamNavigationUpdateSignal>();
        }

        public void Dispose() 
        {
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.TeamNavigationData, 
                OnTeamNavigationDataReceived);
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.MapData, OnMapDataReceived);
            
            _signalBus.Unsubscribe<TeamChangedSignal>(OnTeamChanged);
        }

        private void OnTeamChanged() 
        {
            // Only leaving a team clears the data. After a switch to another team, the old data
            // stays until the server sends new navigation data.
            if (!_teamManager.IsInTeam()) 
            {
                // Empties the list in place, so a caller still holding it sees it empty.
                _points.Clear();
                _members.Clear();
                _signalBus.Fire<TeamNavigationUpdateSignal>();
            }
        }

        public Vector2 NormalizePoint(Vector2 p) 
        {
            // Divides each coordinate by the map span, width times tile width over 100. Example:
            // 64 tiles of width 32 give a span of 20.48, so an x of 10.24 becomes 0.5.
            return new Vector2(p.x / (_width * _tileWidth / 100f), p.y / (_height * _tileHeight / 100f));
        }

        public void RequestPoint(Vector2 normalizedPoint, string name) 
        {
            _connectionManager.SendMessage(new ServerDefinitions.NetworkMessage
            {
                MessageType = ServerDefinitions.MessageType.PlayerCreateTeamNavigationPoint,
                Content = new PlayerCreateTeamNavigationPoint
                {
                    X = (int) (normalizedPoint.x * (_width * _tileWidth / 100f)),
                    Y = (int) (normalizedPoint.y * (_height * _tileHeight / 100f)),
                    Name = name
                }
            });
        }

        /// <summary>
        /// x and y are sent as given, with no conversion from the normalized range.
        /// </summary>
        public void RemovePoint(int x, int y) 
        {
            _connectionManager.SendMessage(new ServerDefinitions.NetworkMessage
            {
                MessageType = ServerDefinitions.MessageType.PlayerRemoveTeamNavigationPoint,
                Content = new PlayerCreateTeamNavigationPoint
                {
                    X = x,
                    Y = y
                }
            });
        }

        public Google.Protobuf.Collections.RepeatedField<TeamNavigationMember> GetMembers() 
        {
            return _members;
        }
    }
}
