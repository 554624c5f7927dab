/*
 * Mirrors the server's team state on the client: the known teams, the members of the player's own
 * team, pending join requests, the player's team id, the admin flag and the player's own id.
 * Initialize subscribes to the server messages and the game-state signal. Each handler updates the
 * dictionaries and fires UI signals. The public Request methods only send messages and leave every
 * state change to later notifications. Entering gameplay asks for the team list. A SetTeamId
 * message resets members and join state, then asks again for members and teams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Managers.ConnectionManager;
using Game.Managers.GameManager.Signals;
using Game.Systems.LocalizationSystem;
using Game.UI.InventoryNotify;
using Game.UI.Windows.TeamWindow.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.TeamManager 
{
    public class TeamManager : IInitializable, IDisposable
    {
        /// <summary>
        /// Id is the request's own id, used as the key in _joins and passed to RequestApprove and
        /// RequestDecline. TeamId is the team being asked.
        /// </summary>
        public struct JoinRequest
        {
            public ulong Id;
            public ulong TeamId;
            public string MemberName;
        }

        public struct Team
        {
            public ulong TeamId;
            public string TeamName;
        }

        /// <summary>
        /// Id is the player id and is the key used in _members.
        /// </summary>
        public struct Member
        {
            public ulong Id;
            public ulong TeamId;
            public string MemberName;
        }

        /// <summary>
        /// Holds requests for every team the server reports, not only the player's team.
        /// </summary>
        private readonly Dictionary<ulong, JoinRequest> _joins = new();
        /// <summary>
        /// Members of the player's current team. Filled from member-list responses and join
        /// notices, and emptied on every team switch.
        /// </summary>
        private readonly Dictionary<ulong, Member> _members = new();
        /// <summary>
        /// Changed only through AddTeam and RemoveTeam, which fire the matching UI signals.
        /// </summary>
        private readonly Dictionary<ulong, Team> _teams = new();
        
        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly LocalizationSystem _localizationSystem;
        private readonly SignalBus _signalBus;

        /// <summary>
        /// Set by SetTeamId or NotifyBecomeAdmin. Cleared only by a SetTeamId that says so or that
        /// reports no team.
        /// </summary>
        private bool _isAdmin;

        /// <summary>
        /// ulong.MaxValue means the player has no team. IsInTeam, IsInMyTeam and the member-list
        /// request compare against it.
        /// </summary>
        private ulong _currentTeam = ulong.MaxValue;
        /// <summary>
        /// The player's own id from AssignId, or ulong.MaxValue until that message arrives.
        /// </summary>
        private ulong _id = ulong.MaxValue;

        public TeamManager (
            ConnectionManager.ConnectionManager connectionManager,
            SignalBus signalBus,
            LocalizationSystem localizationSystem) 
        {
            _localizationSystem = localizationSystem;
            _connectionManager = connectionManager;
            _signalBus = signalBus;
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.PlayerTeamListResponse,
                OnPlayerTeamListResponse);
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.PlayerTeamMembersResponse,
                OnPlayerTeamMembersResponse);
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.NotifyTeamCreated,
                OnNotifyTeamCreated);
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.NotifyTeamRemoved,
                OnNotifyTeamRemoved);
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.NotifyJoinRequestCreated,
                OnNotifyJoinRequestCreated);
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.NotifyJoinRequestRemoved,
                OnNotifyJoinRequestRemoved);
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.NotifyMemberJoin,
                OnNotifyMemberJoin);
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.NotifyMemberLeave,
                OnNotifyMemberLeave);
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.NotifyBecomeAdmin,
                OnNotifyBecomeAdmin);
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.SetTeamId, 
                OnTeamSwitched);
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.AssignId, 
                OnAssignId);
            
            _signalBus.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        public void Initialize()
        {
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.PlayerTeamListResponse,
                OnPlayerTeamListResponse);
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.PlayerTeamMembersResponse,
                OnPlayerTeamMembersResponse);
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.NotifyTeamCreated,
                OnNotifyTeamCreated);
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.NotifyTeamRemoved,
                OnNotifyTeamRemoved);
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.NotifyJoinRequestCreated,
                OnNotifyJoinRequestCreated);
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.NotifyJoinRequestRemoved,
                OnNotifyJoinRequestRemoved);
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.NotifyMemberJoin,
                OnNotifyMemberJoin);
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.NotifyBecomeAdmin,
                OnNotifyBecomeAdmin);
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.NotifyMemberLeave,
                OnNotifyMemberLeave);
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.AssignId,
                OnAssignId);
            
            _signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);

            _connectionManager.ListenMessage(ServerDefinitions.MessageType.SetTeamId, OnTeamSwitched);
        }

        private void OnAssignId(ServerDefinitions.NetworkMessage obj)
        {
            _id = ((AssignId) obj.Content).Id;
        }

        private void OnNotifyBecomeAdmin(ServerDefinitions.NetworkMessage obj)
        {
            // Grants admin without changing _currentTeam. A later SetTeamId with IsAdmin false
            // takes it away again.
            _isAdmin = true;
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            // Only entering Gameplay triggers the request. The answer arrives through
            // OnPlayerTeamListResponse.
            if (signal.CurrentGameState == GameManager.GameState.Gameplay)
            {
                RequestTeamList();
            }
        }

        private void RequestTeamList()
        {
            _connectionManager.SendMessage(new ServerDefinitions.NetworkMessage
            {
                MessageType = ServerDefinitions.MessageType.PlayerTeamListRequest,
                Content = new PlayerTeamListRequest()
            });
        }

        private void OnNotifyMemberLeave(ServerDefinitions.NetworkMessage obj)
        {
            var nml = (NotifyMemberLeave) obj.Content;

            // The name must be read before RemoveMember deletes the entry. An unknown id gets no
            // notification, but TeamMembersChangedSignal still fires.
            if (_members.ContainsKey(nml.MemberId)) 
            {
                _signalBus.Fire(new NotifySignal
                {
                    Color = Color.white,
                    Notify = _localizationSystem._("notify.player_leave", _members[nml.MemberId].MemberName)
                });
            }
            
            RemoveMember(nml.MemberId);
            _signalBus.Fire<TeamMembersChangedSignal>();
        }

        private void OnNotifyMemberJoin(ServerDefinitions.NetworkMessage obj)
        {
            var nmj = (NotifyMemberJoin) obj.Content;
            // AddMember ignores an id that is already present, but the changed signal and the
            // notification below still fire.
            AddMember(nmj.TeamId, nmj.MemberId, nmj.MemberName);
            _signalBus.Fire<TeamMembersChangedSignal>();

            // The player's own join is not announced. Until AssignId arrives, _id is MaxValue, so
            // every join is announced.
            if (nmj.MemberId != _id) 
            {
                _signalBus.Fire(new NotifySignal
                {
                    Color = Color.white,
                    Notify = _localizationSystem._("notify.player_joined", nmj.MemberName)
                });
            }
        }

        private void OnNotifyJoinRequestRemoved(ServerDefinitions.NetworkMessage obj)
        {
            var njm = (NotifyJoinRequestRemoved) obj.Content;

            // Ids that were never recorded are ignored, and no UI signal fires for them.
            if (_joins.ContainsKey(njm.Id)) 
            {
                _signalBus.Fire(new DequeueJoinRequestSignal
                {
                    Id = njm.Id
                });
                
                // Re-enables joining the team the request targeted. The team id is read here,
                // before the entry is removed.
                _signalBus.Fire(new SetJoinStatusSignal
                {
                    Id = _joins[njm.Id].TeamId,
                    Status = true,
                });
                
                _joins.Remove(njm.Id);
            }
        }

        private void OnNotifyJoinRequestCreated(ServerDefinitions.NetworkMessage obj)
        {
            var njc = (NotifyJoinRequestCreated) obj.Content;

            var join = new JoinRequest
            {
                Id = njc.Id,
                MemberName = njc.FromName,
                TeamId = njc.TeamId
            };

            // Indexer assignment overwrites a repeated id instead of throwing.
            _joins[join.Id] = join;
            
            // Disables joining the targeted team while its request is pending, whichever team that
            // is.
            _signalBus.Fire(new SetJoinStatusSignal
            {
                Id = join.TeamId,
                Status = false,
            });

            // Only an admin of the targeted team gets the request queued for approval. Everyone
            // else just records it.
            if (_isAdmin && join.TeamId == _currentTeam)
            {
                _signalBus.Fire(new QueueJoinRequestSignal
                {
                    JoinRequest = join
                });
            }
        }

        private void OnNotifyTeamRemoved(ServerDefinitions.NetworkMessage obj)
        {
            var ntr = (NotifyTeamRemoved) obj.Content;

            RemoveTeam(ntr.TeamId);
        }

        private void OnNotifyTeamCreated(ServerDefinitions.NetworkMessage obj)
        {
            var ntc = (NotifyTeamCreated) obj.Content;
            AddTeam(ntc.TeamId, ntc.TeamName);
        }

        private void OnPlayerTeamMembersResponse(ServerDefinitions.NetworkMessage obj)
        {
            var tmr = (PlayerTeamMembersResponse) obj.Content;

            // Name is read at the same index as Id, so it must have at least as many entries as
            // Id.
            for (var i = 0; i < tmr.Id.Count; i++) 
            {
                // Every member in the response is given the response's single TeamId.
                AddMember(tmr.TeamId, tmr.Id[i], tmr.Name[i]);
            }
            
            // Fired once for the whole batch. AddMember has already fired AddMemberSignal for each
            // new member.
            _signalBus.Fire<TeamMembersChangedSignal>();
        }

        private void OnPlayerTeamListResponse(ServerDefinitions.NetworkMessage obj)
        {
            var ptl = (PlayerTeamListResponse) obj.Content;

            // TeamId and TeamName are parallel lists. Known teams are skipped, so a repeated list
            // adds no duplicate UI entries.
            for (var i = 0; i < ptl.TeamId.Count; i++) 
            {
                AddTeam(ptl.TeamId[i], ptl.TeamName[i]);
            }
        }

        private void RemoveTeam(ulong teamId) 
        {
            if (_teams.ContainsKey(teamId)) 
            {
                _teams.Remove(teamId);
                _signalBus.Fire(new RemoveTeamSignal
                {
                    Id = teamId
                });
            }
        }

        private void AddTeam(ulong teamId, string teamName) 
        {
            if (!_teams.ContainsKey(teamId)) 
            {
                _teams[teamId] = new Team
                {
                    TeamId = teamId,
                    TeamName = teamName
                };
                _signalBus.Fire(new AddTeamSignal
                {
                    Team = _teams[teamId]
                });
            }
        }

        private void CleanupMembers()
        {
            // Keys are copied with ToArray because RemoveMember changes the dictionary, which
            // would invalidate a live enumerator.
            foreach (var member in _members.Keys.ToArray())
            {
                RemoveMember(member);
            }
        }

        private void AddMember(ulong teamId, ulong memberId, string memberName) 
        {
            if (_members.ContainsKey(memberId)) 
            {
                return;
            }
            _members.Add(memberId, new Member
            {
                Id = memberId,
                TeamId = teamId,
                MemberName = memberName
            });
                
            _signalBus.Fire(new AddMemberSignal
            {
                Member = _members[memberId]
            });
        }

        private void RemoveMember(ulong memberId) 
        {
            if (_members.ContainsKey(memberId)) 
            {
                // Fired while the member is still in the dictionary, before the removal on the
                // next step.
                _signalBus.Fire(new RemoveMemberSignal
                {
                    Id = memberId
                });
                _members.Remove(memberId);
            }
        }

        /// <summary>
        /// Only sends the request. _joins and the join status change when NotifyJoinRequestCreated
        /// arrives.
        /// </summary>
        public void RequestJoin(ulong teamId) 
        {
            _connectionManager.SendMessage(new ServerDefinitions.NetworkMessage
            {
                MessageType = ServerDefinitions.MessageType.PlayerJoinTeam,
                Content = new PlayerJoinTeam
                {
                    TeamId = teamId
                }
            });
        }

        public void RequestKick(ulong userId)
        {
            _connectionManager.SendMessage(new ServerDefinitions.NetworkMessage
            {
                MessageType = ServerDefinitions.MessageType.PlayerKickRequest,
                Content = new PlayerKickRequest
                {
                    Id = userId
                }
            });
        }

        public void RequestCreateTeam(string teamName) 
        {
            _connectionManager.SendMessage(new ServerDefinitions.NetworkMessage
            {
                MessageType = ServerDefinitions.MessageType.PlayerCreateTeam,
                Content = new PlayerCreateTeam
                {
                    Name = teamName
                }
            });
        }

        public void RequestLeave() 
        {
            _connectionManager.SendMessage(new ServerDefinitions.NetworkMessage
            {
                MessageType = ServerDefinitions.MessageType.PlayerLeaveTeam,
                Content = new PlayerLeaveTeam()
            });
        }

        /// <summary>
        /// joinId is a JoinRequest.Id, not a player id.
        /// </summary>
        public void RequestApprove(ulong joinId) 
        {
            _connectionManager.SendMessage(new ServerDefinitions.NetworkMessage
            {
                MessageType = ServerDefinitions.MessageType.PlayerApproveRequest,
                Content = new PlayerApproveRequest
                {
                    RequestId = joinId
                }
            });
        }

        public void RequestDecline(ulong joinId) 
        {
            _connectionManager.SendMessage(new ServerDefinitions.NetworkMessage
            {
                MessageType = ServerDefinitions.MessageType.PlayerDeclineRequest,
                Content = new PlayerDeclineRequest
                {
                    RequestId = joinId
                }
            });
        }

        public void RequestMemberList(ulong teamId) 
        {
            _connectionManager.SendMessage(new ServerDefinitions.NetworkMessage
            {
                MessageType = ServerDefinitions.MessageType.PlayerTeamMembersRequest,
                Content = new PlayerTeamMembersRequest
                {
                    TeamId = teamId
                }
            });
        }

        private void OnTeamSwitched(ServerDefinitions.NetworkMessage obj)
        {
            var st = (SetTeamId) obj.Content;

            // Returns early only when the same team and the same admin flag arrive again. A null
            // TeamId always continues, so a repeated no-team message still clears members and asks
            // for the list again. Example: with team 5 and no admin, a message with TeamId 5 and
            // IsAdmin true continues, reloading the members.
            if (st.TeamId != null && st.TeamId.Value == _currentTeam && _isAdmin == st.IsAdmin)
            {
                //Nothing changed
                return;
            }

            if (st.TeamId != null) 
            {
                _currentTeam = st.TeamId.Value;
                _isAdmin = st.IsAdmin;
            }
            else 
            {
                _currentTeam = ulong.MaxValue;
                _isAdmin = false;
            }

            // Fires RemoveMemberSignal for each old member before the new list is requested.
            CleanupMembers();

            if (!_isAdmin) 
            {
                // Non-admins lose any queued requests. An admin keeps its queue.
                _signalBus.Fire<ClearJoinRequestsSignal>();
            }

            // Re-enables joining every known team. _joins is not cleared here.
            foreach (var teamPair in _teams)
            {
                _signalBus.Fire(new SetJoinStatusSignal
                {
                    Id = teamPair.Key,
                    Status = true,
                });
            }

            // The member list is requested only while the player is in a team.
            if (_currentTeam < ulong.MaxValue) 
            {
                RequestMemberList(_currentTeam);   
            }
            
            // Sent in every case. AddTeam skips known ids, so only new teams fire AddTeamSignal.
            RequestTeamList();
            
            // TeamNavigationManager reacts to this and clears its data when the player has no
            // team.
            _signalBus.Fire(new TeamChangedSignal());
        }
        
        public bool IsAdmin() 
        {
            return _isAdmin;
        }

        public Member GetMember(ulong id) 
        {
            // A missing id gives the default Member: Id and TeamId 0, MemberName null.
            return _members.TryGetValue(id, out var member) ? member : new Member();
        }

        public ulong GetTeamId() 
        {
            return _currentTeam;
        }

        public bool IsInMyTeam(ulong id) 
        {
            // Also requires a current team. ContainsMember checks only the dictionary.
            return _currentTeam < ulong.MaxValue && _members.ContainsKey(id);
        }

        public bool IsInTeam()
        {
            return _currentTeam < ulong.MaxValue;
        }

        public bool ContainsMember(ulong id)
        {
            return _members.ContainsKey(id);
        }
    }
}
