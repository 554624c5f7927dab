/*
 * While connected, sends a Ping stamped with the local real-time clock at most once a second. The
 * server's echo turns the clock difference into the round trip, which is stored in seconds and
 * fired as a signal in milliseconds. Separately, each IntegrityCheckRequest is answered with the
 * request text and a response from the crypto plugin, and the last request is kept for
 * GetIntegrity. Both listeners are removed in Dispose.
 */
using System;
using Crypto;
using ServerDefinitions;
using UnityEngine;
using Zenject;
using EState = Game.Managers.ConnectionManager.ConnectionManager.EState;

namespace Game.Managers.PingManager
{
    /// <summary>
    /// Measures the round trip with Ping messages that the server echoes, and answers the server's
    /// integrity checks.
    /// </summary>
    public class PingManager : ITickable, IDisposable
    {
        private const float Interval = 1f;

        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly SignalBus _signalBus;
        private string _integrity = "";
        /// <summary>
        /// Starts at zero, so the first connected tick sends a ping at once.
        /// </summary>
        private float _nextPingTime;

        /// <summary>
        /// Round trip in seconds.
        /// </summary>
        public float Ping { get; private set; }

        public PingManager(ConnectionManager.ConnectionManager connectionManager, SignalBus signalBus)
        {
            _connectionManager = connectionManager;
            _signalBus = signalBus;
            _connectionManager.ListenMessage(MessageType.Ping, OnPing);
            _connectionManager.ListenMessage(MessageType.IntegrityCheckRequest, OnIntegrityCheckRequest);
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.Ping, OnPing);
            _connectionManager.UnlistenMessage(MessageType.IntegrityCheckRequest, OnIntegrityCheckRequest);
        }

        /// <summary>
        /// The last integrity request of the server, empty before the first.
        /// </summary>
        public string GetIntegrity()
        {
            return _integrity;
        }

        public void Tick()
        {
            // realtimeSinceStartup is not affected by Time.timeScale, so the one-second spacing
            // and the measured round trip stay in real time.
            if (_connectionManager.GetState() != EState.Connected || Time.realtimeSinceStartup < _nextPingTime)
                return;

            _nextPingTime = Time.realtimeSinceStartup + Interval;
            _connectionManager.SendMessage(new NetworkMessage
            {
                MessageType = MessageType.Ping,
                Content = new global::Ping { Time = Time.realtimeSinceStartup },
            });
        }

        private void OnPing(NetworkMessage obj)
        {
            // The echo carries back the time that was sent: sent at 10.20 and echoed at 10.26,
            // Ping is 0.06 seconds and the signal carries 60. Max keeps the result from going
            // negative.
            Ping = Mathf.Max(0f, Time.realtimeSinceStartup - ((global::Ping)obj.Content).Time);
            _signalBus.Fire(new PingUpdateSignal { Ping = Mathf.RoundToInt(Ping * 1000f) });
        }

        private void OnIntegrityCheckRequest(NetworkMessage obj)
        {
            // The response carries the request text next to the plugin's answer.
            _integrity = ((IntegrityCheckRequest)obj.Content).Request;
            _connectionManager.SendMessage(new NetworkMessage
            {
                MessageType = MessageType.IntegrityCheckResponse,
                Content = new IntegrityCheckResponse
                {
                    Request = _integrity,
                    Response = NortenoCryptoPlugin.GenerateResponse(_integrity),
                },
            });
        }
    }
}
