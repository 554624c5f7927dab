/*
 * Drives the client through the Connection game state as a Zenject tickable. Initialize asks the
 * server list to refresh and sets the starting status text. Each Tick in the Connection state
 * waits for the list to be ready or to fail. When the list is ready and the connection manager is
 * disconnected, Tick picks a server and starts connecting, and once the manager reports Connected
 * it moves the game to LevelLoading. A server list error moves the game to Disconnected instead.
 */
using System;
using Game.Helpers;
using Game.Managers.ConnectionManager;
using Game.Managers.GameManager;
using Game.Systems.LocalizationSystem;
using Game.UI.ConnectionCanvas;
using UnityEngine;
using UnityEngine.CrashReportHandler;
using Zenject;
using ConnectionManager = Game.Managers.ConnectionManager.ConnectionManager;
using Debug = UnityEngine.Debug;

namespace Game.Classes
{
    public class ConnectionStateImplementation : IInitializable, IDisposable, ITickable
    {
        /// <summary>
        /// Static, so one count is shared by every instance; it starts at 10 and is only
        /// decremented here.
        /// </summary>
        private static int _failures = 10;
        private readonly ConnectionManager _connectionManager;
        private readonly UIConnectionStatusText _connectionStatusText;
        private readonly GameManager _gameManager;
        private readonly LocalizationSystem _localizationSystem;
        private readonly ServerList _serverList;

        public ConnectionStateImplementation(GameManager gameManager, UIConnectionStatusText connectionStatusText,
            ConnectionManager connectionManager, ServerList serverList, LocalizationSystem localizationSystem)
        {
            _gameManager = gameManager;
            _connectionStatusText = connectionStatusText;
            _connectionManager = connectionManager;
            _serverList = serverList;
            _localizationSystem = localizationSystem;
        }

        public void Dispose()
        {
        }

        public void Initialize()
        {
            _serverList.Refresh();
            _connectionStatusText.SetText(_localizationSystem._("ui.connecting.status.start", false));
        }

        public void Tick()
        {
            // Tick runs every frame, so nothing below happens outside the Connection state.
            if (_gameManager.GetCurrentState() == GameState.Connection)
            {
                if (_serverList.IsReady())
                {
                    Debug.Log("Server list is ready.");
                    // Runs on every tick in which the connection manager reports Disconnected;
                    // once it reports another state, ticks skip this block and only check for
                    // Connected below.
                    if (_connectionManager.GetState() == ConnectionManager.EState.Disconnected)
                    {
                        var server = _serverList.GetBestServer();

                        // A label saved under _selected_server overrides the best server, but only
                        // if the current list still contains that label.
                        if (PlayerPrefs.HasKey("_selected_server") &&
                            _serverList.HasServer(PlayerPrefs.GetString("_selected_server")))
                        {
                            server = _serverList.GetServerByLabel(PlayerPrefs.GetString("_selected_server"));
                        }

                     Debug.Log("Set current server: " + server.Label);
                     _connectionManager.SetCurrentServer(server);
                     // The two branches differ only in which URL the server list supplies; that
                     // same URL is shown in the status text and passed to Connect, and the server
                     // label goes into crash report metadata either way.
                     if (SslDetector.IsSecureConnection())
                     {
                         _connectionStatusText.SetText(_localizationSystem._("ui.connecting.status.best_server",
                             new[] { _serverList.GetServerSecureUrl(server) }));
                         CrashReportHandler.SetUserMetadata("server", server.Label);
                         _connectionManager.Connect(_serverList.GetServerSecureUrl(server));
                     }
                     else
                     {
                         _connectionStatusText.SetText(_localizationSystem._("ui.connecting.status.best_server",
                             new[] { _serverList.GetServerUrl(server) }));
                         CrashReportHandler.SetUserMetadata("server", server.Label);
                         _connectionManager.Connect(_serverList.GetServerUrl(server));
                     }

                        _connectionManager.ToggleInputQueueProcessing(false);
                    }
                    
                    // Checked in the same tick, so if Connect already leaves the manager
                    // Connected, the game advances to LevelLoading without waiting another frame.
                    if (_connectionManager.GetState() == ConnectionManager.EState.Connected)
                    {
                        Debug.Log("Connected..");
                        _gameManager.ChangeState(GameState.LevelLoading);
                    }
                }
                else if (_serverList.IsError())
                {
                    Debug.Log("Server list error.");
                    _failures--;
                    _gameManager.ChangeState(GameState.Disconnected);
                }
            }
        }
    }
}
