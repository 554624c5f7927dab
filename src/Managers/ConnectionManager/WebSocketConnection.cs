/*
 * Adapts a WebSocket to the game's connection interface, decoding incoming frames into network
 * messages and batching outgoing bytes. Connect creates the socket and runs the handshake as a
 * coroutine. Open, error and close results are routed to the main thread, where the status changes
 * and the connect and disconnect listeners fire. Each Tick while connected drains the socket into
 * a receive queue, unpacking packed messages into their parts. It then hands the queued messages
 * to listeners and sends the queued outgoing bytes. Byte counters total the traffic in each
 * direction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Managers.AsyncManager;
using Game.Managers.LogManager;
using ModestTree;
using ServerDefinitions;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;

namespace Game.Managers.ConnectionManager
{
    public class WebSocketConnection : IConnection, ITickable, IDisposable
    {
        private readonly AsyncManager.AsyncManager _asyncManager;

        private readonly MessageCodec _messageCodec;

        private readonly LogManager.LogManager _logManager;
        
        /// <summary>
        /// Filled and drained within the same Tick, so message listeners are called from Tick.
        /// </summary>
        private readonly Queue<NetworkMessage> _receivedMessagesQueue = new Queue<NetworkMessage>(128);

        /// <summary>
        /// Bytes queued before the connection opens stay here and are sent on the first Tick after
        /// the status becomes Connected.
        /// </summary>
        private readonly Queue<byte[]> _sendMessagesQueue = new Queue<byte[]>(128);

        /// <summary>
        /// Nothing here resets these totals, so they accumulate across reconnects.
        /// </summary>
        private int _received;

        private int _sended;

        private eConnectionState _status;

        private WebSocket _webSocket;

        public WebSocketConnection(AsyncManager.AsyncManager asyncManager, MessageCodec messageCodec,
            LogManager.LogManager logManager)
        {
            _asyncManager = asyncManager;
            _messageCodec = messageCodec;
            _logManager = logManager;
        }

        public void Connect(string url)
        {
            // Only a disconnected connection may connect. The status is Connecting from here and
            // becomes Connected only in InternalOnOpen.
            Assert.That(GetStatus() == eConnectionState.Disconnected);

            _webSocket = new WebSocket(new Uri(url));
            _asyncManager.StartCoroutine(_Connect());

            _status = eConnectionState.Connecting;
        }
        
        public eConnectionState GetStatus()
        {
            return _status;
        }

        public void AddConnectListener(Action action)
        {
            OnConnect += action;
        }

        public void AddDisconnectListener(Action<string> action)
        {
            OnDisconnect += action;
        }

        public void AddMessageListener(Action<NetworkMessage> action)
        {
            OnMessage += action;
        }

        public void SendMessage(byte[] msg)
        {
            // This only enqueues; the bytes reach the socket during a later Tick while connected.
            _sendMessagesQueue.Enqueue(msg);
        }

        public void ForceDisconnect(string reason)
        {
            Disconnect(reason);
        }

        public int GetSendedBytes()
        {
            return _sended;
        }

        public int GetReceivedBytes()
        {
            return _received;
        }

        private event Action OnConnect;

        private event Action<string> OnDisconnect;

        private event Action<NetworkMessage> OnMessage;

        public void Dispose()
        {
            // Listeners are notified only if the connection was not already disconnected; the
            // socket is then disposed.
            Disconnect("dispose");
            (_webSocket as IDisposable)?.Dispose();
        }

        public void Tick()
        {
            if (GetStatus() == eConnectionState.Connected)
            {
                if (_webSocket != null)
                {
                    // Both handlers queue a Disconnect. Only the first to run notifies listeners,
                    // because Disconnect skips the callback once the status is Disconnected.
                    if (!string.IsNullOrEmpty(_webSocket.Error))
                    {
                        _logManager.Log(LogType.Error, "Internal websocket error: " + _webSocket.Error);
                        InternalOnError(_webSocket.Error);
                        InternalOnClose();
                    }

                    // Reads every frame the socket has buffered; a null or empty reply means
                    // nothing more is waiting.
                    while (true)
                    {
                        var reply = _webSocket.Recv();
                        if (reply == null || reply.Length == 0) break;

                        // Counts raw bytes before decoding, so a packed message counts once at its
                        // full size.
                        _received += reply.Length;
                        InternalOnMessage(reply);
                    }
                }

                // Received messages are dispatched before queued sends go out, so bytes queued by
                // listeners during this Tick are sent in the same Tick.
                ProcessReceivedMessageQueue();
                ProcessSendMessageQueue();
            }
        }

        /// <summary>
        /// Waits for the handshake and reports the outcome only through the main-thread handlers.
        /// </summary>
        public IEnumerator _Connect()
        {
            yield return _webSocket.Connect();
            if (!string.IsNullOrEmpty(_webSocket.Error))
            {
                _logManager.Log(LogType.Error, "Internal websocket error: " + _webSocket.Error);
                InternalOnError(_webSocket.Error);
                InternalOnClose();
            }
            else InternalOnOpen();
        }

        private void InternalOnMessage(byte[] data)
        {
            var msg = _messageCodec.Decode(data);

            // A packed message holds several encoded messages back to back, and Sizes gives each
            // length in order; e.g. sizes 12 and 30 decode bytes 0 to 11 and then 12 to 41.
            if (msg.MessageType == MessageType.PackedMessage)
            {
                var packedMessage = ((PackedMessage) msg.Content);
                var bytes = packedMessage.Message.ToByteArray();
                var sizes = packedMessage.Sizes;

                var offset = 0;

                foreach (var size in sizes)
                {
                    var subMessage = _messageCodec.Decode(bytes, offset, (int) size);

                    _receivedMessagesQueue.Enqueue(subMessage);

                    offset += (int) size;
                }
            }
            else
            {
                _receivedMessagesQueue.Enqueue(msg);
            }
        }

        private void InternalOnError(string error)
        {
            // Routed through InvokeIntoMainThread so the status change and the disconnect
            // listeners happen on the main thread.
            _asyncManager.InvokeIntoMainThread(() => { Disconnect(error); });
        }

        private void InternalOnClose()
        {
            _asyncManager.InvokeIntoMainThread(() => { Disconnect("close"); });
        }

        private void InternalOnOpen()
        {
            _asyncManager.InvokeIntoMainThread(() =>
            {
                // Tick starts receiving and sending only once the status is set here.
                _status = eConnectionState.Connected;
                OnConnect?.Invoke();
            });
        }

        /// <summary>
        /// Repeated calls are allowed. Listeners fire only when leaving Connecting or Connected,
        /// while the socket is closed on every call.
        /// </summary>
        public void Disconnect(string reason)
        {
            if (_status != eConnectionState.Disconnected)
            {
                _logManager.Log(LogType.Log, "Disconnected");
                OnDisconnect?.Invoke(reason);
            }

            _status = eConnectionState.Disconnected;

            _webSocket?.Close();
        }

        private void ProcessSendMessageQueue()
        {
            while (_sendMessagesQueue.Count > 0)
            {
                var msg = _sendMessagesQueue.Dequeue();

                // The status is checked for each message; anything dequeued while not Connected is
                // discarded rather than requeued.
                if (_status == eConnectionState.Connected)
                {
                    _sended += msg.Length;
                    _webSocket.Send(msg);
                }
            }
        }

        private void ProcessReceivedMessageQueue()
        {
            while (_receivedMessagesQueue.Count > 0)
            {
                var msg = _receivedMessagesQueue.Dequeue();
                // Listeners get messages in arrival order, with the parts of a packed message in
                // their packed order.
                OnMessage?.Invoke(msg);
            }
        }
    }
}
