/*
 * Runs the login screen: it restores the saved nickname and keeps the login button disabled until
 * both the auth and coins managers report ready. On click it fades out the menu, saves the
 * nickname, may play a preroll ad and then sends a Spawn message. That message bundles the
 * nickname, skin choices, session and two values that the crypto plugin computes from the ping
 * manager's integrity string. Separately, ServerBanned and ServerLockdown messages return the
 * player to the main menu after three seconds and show a message window.
 */
using System.Collections;
using Crypto;
using DG.Tweening;
using Game.Managers.AuthManager;
using Game.Managers.CoinsManager;
using Game.Managers.ConnectionManager;
using Game.Managers.FadeManager;
using Game.Managers.PingManager;
using Game.UI.GlobalCanvas;
using Game.UI.Layouts;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.SkinSelector;
using Plugins;
using ServerDefinitions;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.LoginWindow
{
    public class UILoginWindow : MonoBehaviour, IWindow
    {
        [SerializeField] Button _button;
        [SerializeField] TMP_InputField _inputField;
        AdInPlay _adManager;
        AuthManager _authManager;
        CoinsManager _coinManager;
        ConnectionManager _connectionManager;
        FadeManager _fadeManager;
        PingManager _pingManager;
        SignalBus _signalBus;
        SkinSelectorWindow _skinSelectorWindow;
        Game.Managers.TimeoutManager.TimeoutManager _timeoutManager;
        UILoadingBar _uiLoadingBar;
        UIMainMenuLayout _uiMainMenuLayout;
        WindowManager _windowManager;

        void OnDestroy()
        {
            _button.onClick.RemoveListener(OnLoginClick);
            _connectionManager.UnlistenMessage(MessageType.ServerBanned, OnPlayerBanned);
            _connectionManager.UnlistenMessage(MessageType.ServerLockdown, OnPlayerLockdown);
        }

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
        public void Construct(
            WindowManager windowManager,
            ConnectionManager connectionManager,
            UIMainMenuLayout uiMainMenuLayout,
            FadeManager fadeManager,
            UILoadingBar uiLoadingBar,
            SkinSelectorWindow skinSelectorWindow,
            AdInPlay adManager,
            AuthManager authManager,
            SignalBus signalBus,
            CoinsManager coinManager,
            Game.Managers.TimeoutManager.TimeoutManager timeoutManager,
            PingManager pingManager
        )
        {
            _pingManager = pingManager;
            _timeoutManager = timeoutManager;
            _coinManager = coinManager;
            _signalBus = signalBus;
            _authManager = authManager;
            _adManager = adManager;
            _windowManager = windowManager;
            _skinSelectorWindow = skinSelectorWindow;
            _uiLoadingBar = uiLoadingBar;
            _fadeManager = fadeManager;
            _uiMainMenuLayout = uiMainMenuLayout;
            _connectionManager = connectionManager;
            // This listener is removed in OnDestroy along with the two server message listeners.
            _button.onClick.AddListener(OnLoginClick);

            windowManager.RegisterWindow(this);

            // Restores the last nickname saved by _Login, or leaves the field empty on first run.
            _inputField.text = PlayerPrefs.GetString("nickname", "");

            _connectionManager.ListenMessage(MessageType.ServerBanned, OnPlayerBanned);
            _connectionManager.ListenMessage(MessageType.ServerLockdown, OnPlayerLockdown);

            // The button starts disabled and is checked again on each ready signal; the direct
            // call covers managers that were already ready before these subscriptions existed.
            _button.interactable = false;
            signalBus.Subscribe<CoinsManagerReadySignal>(UpdateReadiness);
            signalBus.Subscribe<AuthManagerReadySignal>(UpdateReadiness);
            UpdateReadiness();
        }

        void UpdateReadiness()
        {
            _button.interactable = _authManager.IsReady() && _coinManager.IsReady();
        }

        void OnPlayerLockdown(NetworkMessage obj)
        {
            var msg = (ServerLockdown)obj.Content;
            StartCoroutine(_OnPlayerLockdown(msg.Msg));
        }

        void OnPlayerBanned(NetworkMessage obj)
        {
            StartCoroutine(_OnPlayerBanned());
        }

        /// <summary>
        /// Waits three seconds, then returns to the main menu with the loading bar hidden and fade
        /// alpha at 0, and shows the lockdown text from the server. The final loop only keeps the
        /// coroutine running until the fade finishes.
        /// </summary>
        IEnumerator _OnPlayerLockdown(string msg)
        {
            yield return new WaitForSeconds(3);
            _uiLoadingBar.Hide();
            _uiMainMenuLayout.Show();
            _fadeManager.SetAlpha(0);
            _windowManager.GetWindow<UIMessageWindow>().ShowLockDown(msg);
            
            while (!_fadeManager.IsFadeCompleted())
            {
                yield return null;
            }
        }

        /// <summary>
        /// Same flow as the lockdown coroutine, but shows the fixed ban message key instead of
        /// server text.
        /// </summary>
        IEnumerator _OnPlayerBanned()
        {
            yield return new WaitForSeconds(3);
            _uiLoadingBar.Hide();
            _uiMainMenuLayout.Show();
            _fadeManager.SetAlpha(0);
            _windowManager.Show<UIMessageWindow>("ui.mainmenu.banned");
            
            while (!_fadeManager.IsFadeCompleted())
            {
                yield return null;
            }
        }

        void OnLoginClick()
        {
            StartCoroutine(_Login());
        }

        /// <summary>
        /// Ads are hidden and the screen is fully faded to alpha 1 before anything is sent. The
        /// nickname is saved trimmed so the next Construct restores it.
        /// </summary>
        IEnumerator _Login()
        {
            _adManager.HideAds();

            _uiLoadingBar.Show();
            _uiMainMenuLayout.HideAnimation();
            _fadeManager.SetAlpha(1);
            while (!_fadeManager.IsFadeCompleted())
            {
                yield return null;
            }

            PlayerPrefs.SetString("nickname", _inputField.text.Trim());
            PlayerPrefs.Save();

            var eventName = "login_preroll";

            // On the very first login the preroll event has no recorded time, so it is stamped
            // now, before the two-hour check runs.
            if (!_timeoutManager.IsEventHappens(eventName))
            {
                _timeoutManager.SetEventHappensNow(eventName);
            }
            
            // A preroll plays only when the two-hour check passes and the user is not paying, and
            // the stamp is then reset to now. Finally sends the spawn message whether the ad
            // completes or fails.
            if (_timeoutManager.IsTimePassedInHours(eventName, 2) && !_authManager.IsPaying())
            {
                Debug.Log("Show preroll.");
                _timeoutManager.SetEventHappensNow(eventName);
                _adManager.ShowPreRollPromise()
                    .Finally(() => { SendSpawnMessage(); });
            }
            else
            {
                SendSpawnMessage();
            }
        }

        /// <summary>
        /// The nickname is trimmed at send time, and StartResources is true only when no ad blocker
        /// is detected. The session string from PlayerPrefs is sent and also attached to crash
        /// reports.
        /// </summary>
        void SendSpawnMessage()
        {
            _connectionManager.SendMessage(new NetworkMessage
            {
                MessageType = MessageType.Spawn,
                Content = new Spawn
                {
                    Nickname = _inputField.text.Trim(),
                    SkinIdx = _skinSelectorWindow.CurrentSkinIdx,
                    PrimaryColorIdx = _skinSelectorWindow.CurrentPrimaryColorIdx,
                    SecondaryColorIdx = _skinSelectorWindow.CurrentSecondaryColorIdx,
                    StartResources = !_adManager.IsAdblockDetected(),
                    Session = PlayerPrefs.GetString("session"),
                    Integrity = CalculateIntegrity(_inputField.text.Trim() + _pingManager.GetIntegrity()).ToLower(),
                    SpawnCode = CalcalateSpawnCode(_authManager.GetUserId(), _inputField.text.Trim()),
                }
            });
            UnityEngine.CrashReportHandler.CrashReportHandler.SetUserMetadata("session", PlayerPrefs.GetString("session"));
            UnityEngine.CrashReportHandler.CrashReportHandler.SetUserMetadata("nickname", _inputField.text.Trim());
        }

        /// <summary>
        /// Uses the same ping-manager integrity string as CalculateIntegrity, together with the
        /// auth user id and the trimmed nickname.
        /// </summary>
        string CalcalateSpawnCode(string userId, string nickname)
        {
            return NortenoCryptoPlugin.GenerateSpawnCode(_pingManager.GetIntegrity(), userId, nickname);
        }

        /// <summary>
        /// Removes every non-ASCII character first, so "Zoë" becomes "Zo". It then puts the current
        /// server's label and region in front before passing the string to the plugin, and
        /// SendSpawnMessage lowercases the result.
        /// </summary>
        string CalculateIntegrity(string text)
        {
            text = System.Text.RegularExpressions.Regex.Replace(text, @"[^\u0000-\u007F]+", string.Empty);

            return NortenoCryptoPlugin.GenerateResponse(
                _connectionManager.GetCurrentServer().Label + _connectionManager.GetCurrentServer().Region + text);
        }
    }
}
