/*
 * Renders one team member row, created by its Factory with the Member injected. It shows the
 * member's name and lets the player toggle screen tracking of that member. It offers a kick button
 * only to an admin viewing someone else's row.
 */
using Game.Managers.EntityManager;
using Game.Managers.ScreenTrackManager;
using Game.Managers.TeamManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.TeamWindow
{
    public class UIMemberListItem : MonoBehaviour
    {
        [SerializeField] private UnityEngine.UI.Button _kickButton;
        [SerializeField] private TextMeshProUGUI _memberName;
        [SerializeField] private Toggle _trackToggle;

        private TeamManager.Member _member;
        private ScreenTrackManager _screenTrackManager;
        private TeamManager _teamManager;

        [Inject]
        public void Construct(TeamManager.Member member, TeamManager teamManager, EntityManager entityManager,
            ScreenTrackManager screenTrackManager)
        {
            _screenTrackManager = screenTrackManager;
            _member = member;
            _teamManager = teamManager;

            _memberName.text = _member.MemberName;

            // The player's own row, matched by EntityManager.Id, starts checked with the toggle
            // component disabled; other rows start unchecked and enabled.
            _trackToggle.enabled = _member.Id != entityManager.Id;
            // Setting the value without notify keeps setup from calling TrackMember.
            _trackToggle.SetIsOnWithoutNotify(_member.Id == entityManager.Id);
            _trackToggle.onValueChanged.AddListener(OnValueChanged);

            // Hiding the button and returning early means no click listener is ever added for
            // these rows.
            if (!_teamManager.IsAdmin() || _member.Id == entityManager.Id)
            {
                _kickButton.gameObject.SetActive(false);
                return;
            }

            _kickButton.onClick.AddListener(OnKickButton);
        }

        private void OnValueChanged(bool v)
        {
            if (v)
            {
                _screenTrackManager.TrackMember(_member.Id);
            }
            else
            {
                _screenTrackManager.UntrackMember(_member.Id);
            }
        }

        private void OnKickButton()
        {
            // Only sends the request; the row stays until something else removes it.
            _teamManager.RequestKick(_member.Id);
        }

        public class Factory : PlaceholderFactory<TeamManager.Member, UIMemberListItem>
        {
        }
    }
}
