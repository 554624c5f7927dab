using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Reflection;
using System.Threading;
using Game.Managers.GameManager;
using Game.UI.Windows.LoginWindow;
using Google.Protobuf;
using ServerDefinitions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Game.Tests
{
    // What the tests that play the game share: the proxy settings that lead the game to the stand-in server, the
    // Player's start, the frame loop and the user's steps.
    [Collection("Unity")]
    public abstract class GameTest : IDisposable
    {
        // The game reaches the web hosts and the websocket through the standard proxy settings, read once per process.
        protected static readonly int Port = FreePort();

        static GameTest()
        {
            Environment.SetEnvironmentVariable("HTTP_PROXY", $"http://127.0.0.1:{Port}");
            Environment.SetEnvironmentVariable("HTTPS_PROXY", $"http://127.0.0.1:{Port}");
            Environment.SetEnvironmentVariable("NO_PROXY", null);
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(Path.GetTempPath(), $"playerprefs-{Port}.json"));
        }

        protected Player.Player _player;

        public virtual void Dispose()
        {
            _player?.Dispose();
            PlayerLoopDriver.Reset();
        }

        // The game scene's container, where the windows and the entities live.
        protected DiContainer Game => _player.SceneContexts["game"].Container;

        // Waits for the login window as a person would, types the nickname and presses the button.
        protected void Login(string nickname)
        {
            var gameManager = _player.Context.Container.Resolve<GameManager>();
            RunUntil(() => gameManager.GetCurrentState() == GameState.Spectating && _player.SceneContexts.ContainsKey("game"));
            var login = Game.Resolve<UILoginWindow>();
            var button = Field<Button>(login, "_button");
            RunUntil(() => login.IsShowing() && button.interactable);
            Field<TMP_InputField>(login, "_inputField").text = nickname;
            button.onClick.Invoke();
            RunUntil(() => gameManager.GetCurrentState() == GameState.Gameplay);
        }

        protected void RunUntil(Func<bool> condition, int frames = 3000)
        {
            for (int frame = 0; !condition(); frame++)
            {
                Assert.True(frame < frames, $"the game did not get there in {frames} frames");
                _player.Frame();
                Thread.Sleep(5);
            }
        }

        protected void RunFrames(int frames)
        {
            for (int frame = 0; frame < frames; frame++)
            {
                _player.Frame();
                Thread.Sleep(5);
            }
        }

        // A finger on the touch screen: down at a point, held there past the tap time, then moved to another point and
        // kept there until the condition holds, then lifted.
        protected void Drag(int finger, Vector2 from, Vector2 to, Func<bool> until)
        {
            Hold(finger, from, to);
            RunUntil(() =>
            {
                Input.touches = new[] { new Touch { fingerId = finger, phase = TouchPhase.Stationary, position = to } };
                return until();
            });
            Touch(finger, TouchPhase.Ended, to);
            Input.touches = new Touch[0];
        }

        // A finger down at a point, held there past the tap time, then moved to another point (a stick), and kept down.
        protected void Hold(int finger, Vector2 from, Vector2 to)
        {
            Touch(finger, TouchPhase.Began, from);
            for (int frame = 0; frame < 30; frame++)
            {
                Touch(finger, TouchPhase.Stationary, from);
            }
            Touch(finger, TouchPhase.Moved, to);
            Input.touches = new[] { new Touch { fingerId = finger, phase = TouchPhase.Stationary, position = to } };
        }

        protected void Touch(int finger, TouchPhase phase, Vector2 position)
        {
            Input.touches = new[] { new Touch { fingerId = finger, phase = phase, position = position } };
            _player.Frame();
            Thread.Sleep(5);
        }

        protected static T Field<T>(object target, string name)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    return (T)field.GetValue(target);
                }
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    // A second player: a plain websocket client speaking MessageCodec frames to the stand-in server.
    public sealed class RemotePlayer : IDisposable
    {
        private readonly MessageCodec _codec = new MessageCodec();
        private readonly ClientWebSocket _socket = new ClientWebSocket();

        public ConcurrentQueue<NetworkMessage> Received { get; } = new ConcurrentQueue<NetworkMessage>();

        public RemotePlayer(int port)
        {
            _socket.Options.Proxy = null;
            _socket.ConnectAsync(new Uri($"ws://127.0.0.1:{port}/"), CancellationToken.None).Wait();
            _ = ReceiveLoop();
        }

        public void Send(MessageType type, IMessage message)
        {
            var stream = new MemoryStream();
            byte[] frame = _codec.Encode(type, message, stream, new CodedOutputStream(stream));
            _socket.SendAsync(frame, WebSocketMessageType.Binary, true, CancellationToken.None).Wait();
        }

        public T Last<T>() where T : class, IMessage => Received.Select(m => m.Content).OfType<T>().LastOrDefault();

        private async System.Threading.Tasks.Task ReceiveLoop()
        {
            var buffer = new byte[64 * 1024];
            var frame = new MemoryStream();
            try
            {
                while (_socket.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result = await _socket.ReceiveAsync(buffer, CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        return;
                    }
                    frame.Write(buffer, 0, result.Count);
                    if (result.EndOfMessage)
                    {
                        NetworkMessage message = _codec.Decode(frame.ToArray());
                        if (message != null)
                        {
                            Received.Enqueue(message);
                        }
                        frame.SetLength(0);
                    }
                }
            }
            catch (WebSocketException)
            {
            }
        }

        public void Dispose()
        {
            _socket.Abort();
            _socket.Dispose();
        }
    }
}
