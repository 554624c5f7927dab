/*
 * Keeps the visible list of teams in step with TeamManager through signals. AddTeamSignal creates
 * an item through the factory and stores it by TeamId, RemoveTeamSignal destroys and forgets it,
 * and SetJoinStatusSignal forwards a join status to the matching item. The create button asks
 * TeamManager for a new team named by the input field.
 */
using System.Collections.Generic;
using Game.Managers.TeamManager;
using Game.UI.Windows.TeamWindow.Signals;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.TeamWindow
{
    public class UITeamList : MonoBehaviour
    {
        [SerializeField] private UnityEngine.UI.Button _createButton;
        [SerializeField] private TMP_InputField _inputField;

        private SignalBus _signalBus;

        private TeamManager _teamManager;
        private UITeamListItem.Factory _uiTeamListItemFactory;
        /// <summary>
        /// Maps each TeamId to its row, with at most one entry per team.
        /// </summary>
        private readonly Dictionary<ulong, UITeamListItem> _teamItems = new Dictionary<ulong, UITeamListItem>();

        [Inject]
        public void Construct(UITeamListItem.Factory uiTeamListItemFactory, TeamManager teamManager,
            SignalBus signalBus)
        {
            _signalBus = signalBus;

            _uiTeamListItemFactory = uiTeamListItemFactory;
            _teamManager = teamManager;
            _createButton.onClick.AddListener(OnCreateButton);

            _signalBus.Subscribe<SetJoinStatusSignal>(SetJoinStatus);
            _signalBus.Subscribe<AddTeamSignal>(AddTeam);
            _signalBus.Subscribe<RemoveTeamSignal>(RemoveTeam);
        }

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<SetJoinStatusSignal>(SetJoinStatus);
            _signalBus?.TryUnsubscribe<AddTeamSignal>(AddTeam);
            _signalBus?.TryUnsubscribe<RemoveTeamSignal>(RemoveTeam);
        }

        private void OnCreateButton()
        {
            // Only the trimmed text is tested but the raw text is sent: "   " sends nothing, while
            // " Red " is sent with its spaces.
            if (!string.IsNullOrEmpty(_inputField.text.Trim()))
            {
                _teamManager.RequestCreateTeam(_inputField.text);
            }
        }

        public void AddTeam(AddTeamSignal signal)
        {
            UITeamListItem item = _uiTeamListItemFactory.Create(signal.Team);
            // Dictionary.Add throws if a second AddTeamSignal arrives for a TeamId already listed.
            _teamItems.Add(signal.Team.TeamId, item);
        }

        public void RemoveTeam(RemoveTeamSignal signal)
        {
            // Ids with no row are ignored, here and in SetJoinStatus.
            if (_teamItems.ContainsKey(signal.Id))
            {
                Destroy(_teamItems[signal.Id].gameObject);
                _teamItems.Remove(signal.Id);
            }
        }

        public void SetJoinStatus(SetJoinStatusSignal signal)
        {
            if (_teamItems.ContainsKey(signal.Id))
            {
                _teamItems[signal.Id].SetJoinStatus(signal.Status);
            }
        }

        public bool IsInputFocused()
        {
            return _inputField.isFocused;
        }
    }
}
