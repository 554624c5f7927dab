/*
 * Mirrors the members of the local team as rows in a list. AddMemberSignal creates a row through
 * the injected factory and stores it by member id. RemoveMemberSignal destroys that row. The leave
 * button only sends a leave request to the team manager; only the signals add or remove rows.
 */
using System.Collections.Generic;
using Game.Managers.TeamManager;
using Game.UI.Windows.TeamWindow.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.TeamWindow
{
    public class UIMemberList : MonoBehaviour
    {
        private readonly Dictionary<ulong, UIMemberListItem> _memberItems = new Dictionary<ulong, UIMemberListItem>();
        #region Serialized Values

        [SerializeField] private Button _leaveButton;

        #endregion
        
        #region Injections

        private SignalBus _signalBus;
        private TeamManager _teamManager;
        private UIMemberListItem.Factory _uiMemberListItemFactory;

        #endregion
        
        [Inject]
        public void Construct(
            UIMemberListItem.Factory uiMemberListItemFactory,
            TeamManager teamManager,
            SignalBus signalBus)
        {
            _signalBus                  = signalBus;
            _teamManager                = teamManager;
            _uiMemberListItemFactory    = uiMemberListItemFactory;
            
            _leaveButton.onClick.AddListener(OnLeave);
            
            _signalBus.Subscribe<AddMemberSignal>(AddMember);
            _signalBus.Subscribe<RemoveMemberSignal>(RemoveMember);
        }

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<AddMemberSignal>(AddMember);
            _signalBus?.TryUnsubscribe<RemoveMemberSignal>(RemoveMember);
        }

        private void OnLeave()
        {
            _teamManager.RequestLeave();
        }

        public void AddMember(AddMemberSignal signal)
        {
            // Create runs before Dictionary.Add. If a row already exists for this member id, Add
            // throws ArgumentException, and the newly created row is left with no entry.
            _memberItems.Add(signal.Member.Id, _uiMemberListItemFactory.Create(signal.Member));
        }
        
        public void RemoveMember(RemoveMemberSignal signal)
        {
            // Unknown ids are ignored. The row's GameObject is destroyed before its entry is
            // removed from the dictionary.
            if (_memberItems.ContainsKey(signal.Id))
            {
                Destroy(_memberItems[signal.Id].gameObject);
                _memberItems.Remove(signal.Id);
            }
        }
    }
}
