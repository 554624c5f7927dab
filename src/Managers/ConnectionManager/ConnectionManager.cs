/*
 * Sits between an IConnection and game code, queuing server messages in both directions so all
 * message handling happens on Zenject's frame ticks. Incoming messages are queued by OnMessage,
 * then handed out in Tick to the listeners registered for their message type. Outgoing messages
 * are queued by SendMessage and encoded and sent in LateTick, using one memory stream and coded
 * stream that are reset and reused for every message. Connection callbacks update a shared state
 * value and announce each change on the SignalBus. Initialize must run before any connection event
 * is seen, because it is what attaches these callbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Game.Managers.AsyncManager;
using Google.Protobuf;
using UnityEngine;
using Zenject;

namespace Game.Managers.ConnectionManager
{
    public class ConnectionManager : IInitializable, IDisposable, ITickable, ILateTickable
    {
        /// <summary>
        /// Connecting is set by Connect itself; Connected and Disconnected are set only from the
        /// connection's callbacks.
        /// </summary>
        public enum EState
        {
            Disconnected,

            Connecting,

            Connected,
        }

        /// <summary>
        /// Filled by OnMessage and drained in Tick, so listeners run on the frame tick rather than
        /// inside the connection callback.
        /// </summary>
        private readonly Queue<ServerDefinitions.NetworkMessage>
            _inputQueue = new Queue<ServerDefinitions.NetworkMessage>();

        private readonly IConnection                           _connection;
        private readonly CodedOutputStream                     _codedOutputStream;
        /// <summary>
        /// Shared scratch buffer for encoding; its length is reset to zero before each message so
        /// earlier bytes never carry over.
        /// </summary>
        private readonly MemoryStream                          _memoryStream;
        private readonly ServerDefinitions.MessageCodec        _messageCodec;
        private readonly SignalBus                             _signalBus;
        /// <summary>
        /// False by default, so incoming messages are dispatched from the start; while it is true,
        /// messages keep queuing but are not handed out.
        /// </summary>
        private          bool                                  _isInputQueuePaused;
        /// <summary>
        /// Listener lists are created on the first ListenMessage for a type, with capacity 10.
        /// Duplicates are allowed, so a delegate added twice is invoked twice.
        /// </summary>
        private readonly Dictionary<ServerDefinitions.MessageType
                                  , List<Action<ServerDefinitions.NetworkMessage>>>               _messageListeners = new Dictionary<ServerDefinitions.MessageType, List<Action<ServerDefinitions.NetworkMessage>>>();
        private readonly Queue<ServerDefinitions.NetworkMessage>                                    _outputQueue      = new Queue<ServerDefinitions.NetworkMessage>();
        private          ServerInfo                                                                _currentServer;
        /// <summary>
        /// Starts as Disconnected, the enum's zero value.
        /// </summary>
        private          EState                                                                    _state;
        /// <summary>
        /// Reused snapshot of one type's listeners, so a listener can subscribe or unsubscribe
        /// during dispatch without changing the list being iterated.
        /// </summary>
        private readonly List<Action<ServerDefinitions.NetworkMessage>>                             _tmp        = new List<Action<ServerDefinitions.NetworkMessage>>();

        public ConnectionManager(IConnection                   connection,
                                 ServerDefinitions.MessageCodec messageCodec,
                                 SignalBus                     signalBus)
        {
            _connection        = connection;
            _messageCodec      = messageCodec;
            _signalBus         = signalBus;
            _memoryStream      = new MemoryStream();
            _codedOutputStream = new CodedOutputStream(_memoryStream);
        }

        public void Dispose()
        {
        }

        /// <inheritdoc />
        public void Initialize()
        {
            // Zenject calls this once for IInitializable bindings; no connection event reaches the
            // queues or the state before it runs.
            _connection.AddConnectListener(OnConnect);
            _connection.AddDisconnectListener(OnDisconnect);
            _connection.AddMessageListener(OnMessage);
        }

        public void LateTick()
        {
            // Output is flushed in LateTick, so messages queued during the same frame's Tick are
            // sent in that same frame.
            ProcessOutputQueue();
        }

        /// <inheritdoc />
        public void Tick()
        {
            if (!_isInputQueuePaused)
                ProcessInputQueue();
        }

        public EState GetState()
        {
            return _state;
        }

        public void ToggleInputQueueProcessing(bool flag)
        {
            // The flag means "enabled". For example, ToggleInputQueueProcessing(false) pauses
            // dispatch and true resumes it.
            _isInputQueuePaused = !flag;
        }

        public void Connect(string url)
        {
            _connection.Connect(url);

            // The state is written after the url is handed to the connection, and the signal
            // carries Connecting.
            _state = EState.Connecting;
            _signalBus.Fire(new ConnectionStateChangedSignal
                            {
                                State = _state,
                            });
        }

        private void ProcessInputQueue()
        {
            // Drains the whole queue in one tick, including messages that arrive during dispatch,
            // unless processing is paused meanwhile.
            while (_inputQueue.Count > 0 && !_isInputQueuePaused)
                HandleMessage(_inputQueue.Dequeue());
        }

        /// <summary>
        /// Messages whose type has no listener list are dropped. The listed exception types are
        /// swallowed per listener so the remaining listeners still run. Any other exception leaves
        /// HandleMessage and the Tick loop: the current message is lost, and the rest stay queued
        /// for the next Tick.
        /// </summary>
        private void HandleMessage(ServerDefinitions.NetworkMessage msg)
        {
            if (_messageListeners.ContainsKey(msg.MessageType))
            {
                _tmp.Clear();
                _tmp.AddRange(_messageListeners[msg.MessageType]);
                foreach (var t in _tmp)
                    try
                    {
                        // Null entries in the listener list are skipped.
                        t?.Invoke(msg);
                    }
                    catch (MissingReferenceException)
                    {
                    }
                    catch (NullReferenceException)
                    {
                    }
                    catch (ZenjectException)
                    {
                    }
            }
        }

        /// <summary>
        /// Sends messages one by one in FIFO order. Each message is encoded by the codec into the
        /// shared stream, and the codec's result goes to the connection.
        /// </summary>
        private void ProcessOutputQueue()
        {
            if (_outputQueue.Count > 0)
                while (_outputQueue.Count > 0)
                {
                    _memoryStream.SetLength(0);
                    var msg = _outputQueue.Dequeue();
                    _connection.SendMessage(_messageCodec.Encode(msg.MessageType,
                                                                 msg.Content,
                                                                 _memoryStream,
                                                                 _codedOutputStream));
                }
        }

        /// <summary>
        /// Only queues the message; nothing goes out until the next LateTick.
        /// </summary>
        public void SendMessage(ServerDefinitions.NetworkMessage message)
        {
            _outputQueue.Enqueue(message);
        }

        /// <summary>
        /// Kick handling runs at once, when the message arrives, while the message itself still
        /// goes to the queue for normal listeners. If the content is not a ServerKicked, the reason
        /// evaluates to null.
        /// </summary>
        private void OnMessage(ServerDefinitions.NetworkMessage obj)
        {
            if (obj.MessageType == ServerDefinitions.MessageType.ServerKicked)
            {
                _signalBus.Fire(new SimpleAnalyticsSignal
                                {
                                    Category  = "kick",
                                    Action    = (obj.Content as ServerKicked)?.Reason,
                                    EventName = "kick",
                                    Parameters = new System.Collections.Generic.Dictionary<string, string>()
                                    {
                                        { "reason", (obj.Content as ServerKicked)?.Reason }
                                    }
                                });

                Debug.LogError("Kicked by server: " + (obj.Content as ServerKicked)?.Reason);

                // Removes this stored preference and saves at once, so the removal persists even
                // if the app exits after the kick.
                PlayerPrefs.DeleteKey("qkey");
                PlayerPrefs.Save();
            }

            _inputQueue.Enqueue(obj);
        }

        /// <summary>
        /// Sets the state and announces it before sending the analytics event with the reason the
        /// connection supplied.
        /// </summary>
        private void OnDisconnect(string reason)
        {
            _state = EState.Disconnected;
            _signalBus.Fire(new ConnectionStateChangedSignal
                            {
                                State = _state,
                            });
            
            _signalBus.Fire(new SimpleAnalyticsSignal
                            {
                                Category = "player_disconnect",
                                Action = reason,
                                EventName = "player_disconnect",
                                Parameters = new System.Collections.Generic.Dictionary<string, string>()
                                {
                                    { "reason", reason }
                                }
                            });
        }

        private void OnConnect()
        {
            _state = EState.Connected;
            _signalBus.Fire(new ConnectionStateChangedSignal
                            {
                                State = _state,
                            });
        }

        /// <summary>
        /// Adds without a duplicate check; see _messageListeners.
        /// </summary>
        public void ListenMessage(ServerDefinitions.MessageType msgType, Action<ServerDefinitions.NetworkMessage> listener)
        {
            if (!_messageListeners.ContainsKey(msgType))
                _messageListeners.Add(msgType, new List<Action<ServerDefinitions.NetworkMessage>>(10));

            _messageListeners[msgType].Add(listener);
        }

        /// <summary>
        /// List.Remove drops only the first matching entry. An unknown type is a no-op, and emptied
        /// lists stay in the dictionary. Passing a method group again matches, because delegates
        /// with the same target and method compare equal.
        /// </summary>
        public void UnlistenMessage(ServerDefinitions.MessageType   msgType,
                                    Action<ServerDefinitions.NetworkMessage> listener)
        {
            if (_messageListeners.ContainsKey(msgType))
                _messageListeners[msgType].Remove(listener);
        }

        public void SetCurrentServer(ServerInfo server)
        {
            _currentServer = server;
        }

        public ServerInfo GetCurrentServer()
        {
            return _currentServer;
        }

        public void Disconnect(string reason)
        {
            // Does not touch _state directly; the state becomes Disconnected only when the
            // connection raises the disconnect callback.
            _connection.ForceDisconnect(reason);
        }

        public int GetSendedBytes()
        {
            return _connection.GetSendedBytes();
        }

        public int GetReceivedBytes()
        {
            return _connection.GetReceivedBytes();
        }
    }
}
