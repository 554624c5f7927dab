/*
 * Handles player sign-in over ConnectionManager messages and reports progress on SignalBus. On
 * startup in Spectating, and whenever the game enters Spectating or Gameplay with no user, it
 * tries key login with the value stored in PlayerPrefs under "qkey". At the same time it asks the
 * server for login URLs for the facebook, discord and google modes and caches them per mode. An
 * Authorized message fills UserData, stores the new key and fires UserAuthenticatedSignal.
 * Readiness goes out through AuthManagerReadySignal, and Tick forces it true if the server has not
 * answered about three seconds after a key login.
 */
using System.Collections.Generic;
using Game.Managers.AuthManager.Signals;
using Game.Managers.AnalyticsManager;
using Game.Managers.AsyncManager;
using Game.Managers.ConnectionManager;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.LogManager;
using Game.Managers.ShopManager.Signals;
using ServerDefinitions;
using SimpleJSON;
using UnityEngine;
using UnityEngine.CrashReportHandler;
using Xsolla.Core;
using Xsolla.Login;
using Zenject;
using Xsolla.Catalog;
using Time = UnityEngine.Time;

namespace Game.Managers.AuthManager
{
    public class AuthManager : IInitializable, System.IDisposable, ITickable
    {
        readonly ConnectionManager.ConnectionManager _connectionManager;
        /// <summary>
        /// Maps an auth mode such as "google" to the URL the server returned for it; Auth opens
        /// that URL once it is present.
        /// </summary>
        readonly Dictionary<string, string> _authenticationDataPrepared = new Dictionary<string, string>();
        readonly SignalBus _signalBus;
        readonly GameManager.GameManager _gameManager;
        readonly AsyncManager.AsyncManager _asyncManager;
        readonly LogManager.LogManager _logManager;
        readonly AnalyticsManager.AnalyticsManager _analyticsManager;

        public AuthManager(ConnectionManager.ConnectionManager connectionManager, SignalBus signalBus,
            GameManager.GameManager gameManager, AsyncManager.AsyncManager asyncManager, LogManager.LogManager logManager,
            AnalyticsManager.AnalyticsManager analyticsManager)
        {
            _connectionManager = connectionManager;
            _signalBus = signalBus;
            _gameManager = gameManager;
            _asyncManager = asyncManager;
            _logManager = logManager;
            _analyticsManager = analyticsManager;
        }

        /// <summary>
        /// Null until an Authorized message arrives and again after LoggedOut; IsAuthenticated,
        /// GetUserId and IsPaying all read it.
        /// </summary>
        UserData _userData;
        bool _isAuthWindowOpened;

        bool _isReady;

        public bool IsReady()
        {
            return _isReady;
        }

        public void Tick()
        {
            // -1 means no countdown is running. AutoAuth sets it to 3, so if neither Authorized
            // nor AuthorizationFailed makes the manager ready within about 3 seconds of frame
            // time, readiness is forced true here; once ready, the countdown stops.
            if (!_isReady && _readyTimeout > 0)
            {
                _readyTimeout -= Time.deltaTime;
                if (_readyTimeout <= 0)
                    SetReady(true);
            }
        }

        float _readyTimeout = -1;

        public void Initialize()
        {
            _connectionManager.ListenMessage(MessageType.PaystationToken, OnPayStationToken);
            _connectionManager.ListenMessage(MessageType.Authorized, OnAuthorized);
            _connectionManager.ListenMessage(MessageType.AuthorizationFailed, OnAuthorizeFailed);
            _connectionManager.ListenMessage(MessageType.ResponseAuthenticationData, OnResponseAuthenticationData);
            _connectionManager.ListenMessage(MessageType.LoggedOut, OnLoggedOut);
            _signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);

            // Only Spectating starts the startup attempt; other states wait for
            // OnGameStateChanged. Ready is fired first, and AutoAuth then sets it false if it
            // sends a stored key.
            if (_gameManager.GetCurrentState() == GameState.Spectating)
            {
                if (!IsAuthenticated())
                {
                    SetReady(true);
                    AutoAuth();
                    RequestFacebookAuth();
                    RequestDiscordAuth();
                    RequestGoogleAuth();
                }
                else
                {
                    SetReady(true);
                }
            }
        }

        void OnPayStationToken(NetworkMessage obj)
        {
            PaystationToken stationToken = obj.Content as PaystationToken;
            // Replaces XsollaLogin's current token with the one the server sent.
            XsollaLogin.Instance.Token = new Token(stationToken.Token, true);
            Debug.Log("Receive paystation token");
        }

        void OnAuthorizeFailed(NetworkMessage obj)
        {
            Debug.Log("Authorization failed!");
            SetReady(true);
        }

        void OnLoggedOut(NetworkMessage obj)
        {
            _userData = null;
            _signalBus.Fire<UserLoggedOutSignal>();
        }

        void OnGameStateChanged(GameStateChangedSignal signal)
        {
            // Entering Spectating or Gameplay with no user repeats the key login and refreshes the
            // three provider URLs. Unlike Initialize, it does not mark itself ready first.
            if (signal.CurrentGameState == GameState.Spectating || signal.CurrentGameState == GameState.Gameplay)
            {
                if (!IsAuthenticated())
                {
                    AutoAuth();
                    RequestFacebookAuth();
                    RequestDiscordAuth();
                    RequestGoogleAuth();
                }
            }
        }

        public bool IsAuthenticated()
        {
            return _userData != null;
        }

        void OnResponseAuthenticationData(NetworkMessage obj)
        {
            ResponseAuthenticationData data = obj.Content as ResponseAuthenticationData;
            // A later response for the same mode overwrites the cached URL.
            _authenticationDataPrepared[data.Mode] = data.Url;
        }

        /// <summary>
        /// With no cached URL, the call only requests one. For example, Auth("discord") made before
        /// the response arrives sends the request and returns, and a later call opens the URL once
        /// OnResponseAuthenticationData has stored it.
        /// </summary>
        public void Auth(string mode)
        {
            if (_authenticationDataPrepared.ContainsKey(mode))
            {
                Application.OpenURL(_authenticationDataPrepared[mode]);
                return;
            }

            _connectionManager.SendMessage(new NetworkMessage()
            {
                Content = new RequestAuthenticationData()
                {
                    Mode = mode
                },
                MessageType = MessageType.RequestAuthenticationData
            });
        }

        public void AutoAuth()
        {
            // A missing key reads as an empty string, which skips the server round trip and
            // reports ready at once.
            string qkey = PlayerPrefs.GetString("qkey");
            if (!string.IsNullOrEmpty(qkey))
            {
                // Not ready while waiting for the reply; the 3-second countdown in Tick covers a
                // reply that never comes.
                SetReady(false);
                _readyTimeout = 3;
                _connectionManager.SendMessage(new NetworkMessage()
                {
                    Content = new RequestKeyAuthentication()
                    {
                        Qkey = qkey
                    },
                    MessageType = MessageType.RequestKeyAuthentication
                });
            }
            else
            {
                SetReady(true);
            }
        }

        void OnAuthorized(NetworkMessage obj)
        {
            Authorized auth = obj.Content as Authorized;
            // Reads the user fields from the server's JSON payload; access_token becomes the key
            // stored for the next AutoAuth.
            var data = JSON.Parse(auth.Data);
            _userData = new UserData()
            {
                Name = data["name"].Value,
                Id = data["id"].Value,
                Qkey = data["access_token"].Value,
                PaystationToken = data["paystation_token"].Value,
                IsPaying = data["is_paying"].AsBool
            };

            // A null id is passed as an empty string, so crash and log metadata never receive
            // null.
            CrashReportHandler.SetUserMetadata("user_id", _userData.Id ?? "");
            _logManager.SetParameter("user_id", _userData.Id ?? "");
            _logManager.Log(LogType.Log, "[AUTH] " + _userData.Id);

            // Saved immediately so the key survives a restart and AutoAuth can reuse it.
            PlayerPrefs.SetString("qkey", _userData.Qkey);
            PlayerPrefs.Save();

            _signalBus.Fire(new UserAuthenticatedSignal
            {
                Token = auth.Uid,
                UserData = _userData
            });

            // Fired after the authenticated signal, so listeners of either signal already see
            // UserData set.
            SetReady(true);

            _analyticsManager.SetCustomId(_userData.Id);

            // The Xsolla token is replaced only when the server sent a paystation token.
            if (!string.IsNullOrEmpty(_userData.PaystationToken))
            {
                XsollaLogin.Instance.Token = new Token(_userData.PaystationToken, true);
            }
        }

        /// <summary>
        /// Fires the signal on every call, even when the flag is unchanged.
        /// </summary>
        void SetReady(bool b)
        {
            _isReady = b;
            _signalBus.Fire(new AuthManagerReadySignal
            {
                Flag = _isReady
            });
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.Authorized, OnAuthorized);
            _connectionManager.UnlistenMessage(MessageType.PaystationToken, OnPayStationToken);
            _connectionManager.UnlistenMessage(MessageType.AuthorizationFailed, OnAuthorizeFailed);
            _connectionManager.UnlistenMessage(MessageType.ResponseAuthenticationData, OnResponseAuthenticationData);
            _signalBus.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        public void RequestDiscordAuth()
        {
            _connectionManager.SendMessage(new NetworkMessage()
            {
                Content = new RequestAuthenticationData()
                {
                    Mode = "discord"
                },
                MessageType = MessageType.RequestAuthenticationData
            });
        }

        public void RequestFacebookAuth()
        {
            _connectionManager.SendMessage(new NetworkMessage()
            {
                Content = new RequestAuthenticationData()
                {
                    Mode = "facebook"
                },
                MessageType = MessageType.RequestAuthenticationData
            });
        }

        public void RequestGoogleAuth()
        {
            _connectionManager.SendMessage(new NetworkMessage()
            {
                Content = new RequestAuthenticationData()
                {
                    Mode = "google"
                },
                MessageType = MessageType.RequestAuthenticationData
            });
        }

        public void RequestLogout()
        {
            // Deleting the stored key first means the next AutoAuth finds none and reports ready
            // without trying a key login.
            PlayerPrefs.DeleteKey("qkey");
            PlayerPrefs.Save();
            _connectionManager.SendMessage(new NetworkMessage()
            {
                Content = new RequestLogout(),
                MessageType = MessageType.RequestLogout
            });

            // Fresh login URLs are requested so the player can sign in again straight away.
            RequestFacebookAuth();
            RequestDiscordAuth();
            RequestGoogleAuth();
        }

        public string GetUserId()
        {
            // Returns "none" as the id when nobody is signed in.
            return _userData?.Id ?? "none";
        }

        public bool IsPaying()
        {
            return _userData?.IsPaying ?? false;
        }
    }
}
