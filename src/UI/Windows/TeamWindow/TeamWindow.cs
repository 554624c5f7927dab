/*
 * Shows one of two panels inside the team window, depending on whether the local player is in a
 * team: the member list when in a team, the team list otherwise. Construct takes both panels and
 * the team manager from the container, registers the window with the window manager and subscribes
 * to team changes. Each change re-runs Show while the window is open, so the visible panel follows
 * membership.
 */
using Game.Managers.TeamManager;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.TeamWindow
{
    public class TeamWindow : MonoBehaviour, IWindow
    {
        #region Injections

        private SignalBus _signalBus;
        private TeamChangedSignal _teamChangedSignal;
        private TeamManager _teamManager;
        private UIMemberList _uiMemberList;
        private UITeamList _uiTeamList;

        #endregion
        
        /// <summary>
        /// Show window
        /// </summary>
        public void Show(params object[] args)
        {
            gameObject.SetActive(true);

            // Both panels are set to opposite states from the same IsInTeam check, so exactly one
            // of them is active after Show.
            _uiMemberList.gameObject.SetActive(_teamManager.IsInTeam());
            _uiTeamList.gameObject.SetActive(!_teamManager.IsInTeam());
        }

        /// <summary>
        /// Hide window
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Is currently showing
        /// </summary>
        /// <returns></returns>
        public bool IsShowing()
        {
            return gameObject.activeSelf;
        }

        [Inject]
        public void Construct(
            WindowManager windowManager,
            TeamManager teamManager,
            UITeamList uiTeamList,
            UIMemberList uiMemberList,
            SignalBus signalBus
            )
        {
            _signalBus = signalBus;
            _uiTeamList = uiTeamList;
            _uiMemberList = uiMemberList;
            _teamManager = teamManager;
            windowManager.RegisterWindow(this);
            _signalBus.Subscribe<TeamChangedSignal>(OnTeamChanged);
        }

        private void OnDestroy()
        {
            _signalBus?.TryUnsubscribe<TeamChangedSignal>(OnTeamChanged);
        }

        private void OnTeamChanged()
        {
            // Only an open window is refreshed; calling Show here without the check would open a
            // closed window on every team change.
            if (IsShowing())
                Show();
        }

        public bool IsInputFocused()
        {
            // Input counts as focused only while the team list panel is active; the member list
            // panel is never checked.
            return _uiTeamList.gameObject.activeSelf && _uiTeamList.IsInputFocused();
        }
    }
}
