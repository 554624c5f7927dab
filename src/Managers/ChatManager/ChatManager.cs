/*
 * Relays chat between the server connection and the chat UI. Initialize subscribes to incoming
 * chat messages and Dispose unsubscribes. Incoming messages are shown only while the Chat setting
 * is on. SendTextMessage trims the text and routes it by prefix to a cheat command, a team
 * message, or a normal chat message.
 */
using System;
using System.Linq;
using Game.Managers.CameraManager;
using Game.Managers.ConnectionManager;
using Game.Managers.SettingsManager;
using Game.UI.UIChatMessage;
using ServerDefinitions;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Zenject;

namespace Game.Managers.ChatManager
{
    public class ChatManager : IInitializable, IDisposable
    {
        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly UIChatMessageManager _uiChatMessageManager;
        private readonly MainCamera _mainCamera;
        private readonly SettingsManager.SettingsManager _settingsManager;

        public ChatManager(ConnectionManager.ConnectionManager connectionManager,
            UIChatMessageManager uiChatMessageManager, MainCamera camera, SettingsManager.SettingsManager settingsManager)
        {
            _mainCamera = camera;
            _settingsManager = settingsManager;
            _connectionManager = connectionManager;
            _uiChatMessageManager = uiChatMessageManager;
        }

        public void Dispose()
        {
            _connectionManager.UnlistenMessage(MessageType.ChatMessage, OnChatMessage);
        }

        public void Initialize()
        {
            _connectionManager.ListenMessage(MessageType.ChatMessage, OnChatMessage);
        }

        private void OnChatMessage(NetworkMessage obj)
        {
            if (_settingsManager.Chat)
            {
                // Hard cast: any other content type on this message type throws.
                var content = (ChatMessage) obj.Content;
                _uiChatMessageManager.Show(content.Id, content.Message);
            }
        }

        public void SendTextMessage(string message)
        {
            // Computed for every call but used only by the /cmd path, which sends the mouse's
            // world position with the command.
            var worldPos = _mainCamera.GetView().ScreenToWorldPoint(Input.mousePosition);
            message = message.Trim();
            // Text that is only whitespace is empty after trimming, so nothing is sent.
            if (message.Length > 0)
            {
                // A "/cmd" with no space falls out of the if/else chain and sends nothing. "/cmd
                // spawn  wolf" splits into "/cmd", "spawn", "", "wolf", so the command is "spawn
                // wolf".
                if (message.StartsWith("/cmd"))
                {
                    if (message.Contains(" "))
                    {
                        _connectionManager.SendMessage(new NetworkMessage
                        {
                            Content = new InputCheatMessage
                            {
                                Command = string.Join(" ", message.Split(' ').Skip(1)),
                                X = worldPos.x,
                                Y = worldPos.y
                            },
                            MessageType = MessageType.InputCheatMessage
                        });
                        return;
                    }
                }
                else if (message.StartsWith("/team"))
                {
                    // After trimming, a space cannot be the last character, so the text is at
                    // least 7 long and Substring(6) is valid. "/team hi all" sends "hi all".
                    if (message.Contains(" "))
                    {
                        _connectionManager.SendMessage(new NetworkMessage
                        {
                            Content = new TeamChatMessageInput
                            {
                                Message = message.Substring(6)
                            },
                            MessageType = MessageType.TeamChatMessageInput
                        });
                        return;
                    }
                }
                else if(_settingsManager.Chat)
                {
                    _connectionManager.SendMessage(new NetworkMessage
                    {
                        MessageType = MessageType.ChatMessageInput,
                        Content = new ChatMessageInput
                        {
                            Message = message
                        }
                    });
                }
            }
        }
    }
}
