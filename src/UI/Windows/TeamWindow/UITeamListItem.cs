/*
 * Shows one team's name with a join button that sends TeamManager.RequestJoin for that team's
 * TeamId; the team is injected through the Factory.
 */
using Game.Managers.TeamManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.TeamWindow
{
    public class UITeamListItem : MonoBehaviour
    {
        [SerializeField] private UnityEngine.UI.Button _joinButton;
        private TeamManager.Team _team;
        private TeamManager _teamManager;
        [SerializeField] private TextMeshProUGUI _teamName;

        [Inject]
        public void Construct(TeamManager.Team team, TeamManager teamManager)
        {
            _teamManager = teamManager;
            _team = team;
            _teamName.text = _team.TeamName;
            _joinButton.onClick.AddListener(OnJoinButtonClick);
        }

        private void OnJoinButtonClick()
        {
            _teamManager.RequestJoin(_team.TeamId);
        }

        public void SetJoinStatus(bool status)
        {
            // UITeamList uses this, on SetJoinStatusSignal, to enable or disable joining per team
            // without touching the click listener.
            _joinButton.interactable = status;
        }

        public class Factory : PlaceholderFactory<TeamManager.Team, UITeamListItem>
        {
        }
    }
}
