/*
 * Serves as the game-facing entry point for crafting. It passes hidden and can-craft checks to
 * CraftAviabilityHandler and queues InputCraftRequest messages on ConnectionManager only when the
 * recipe is currently available. On Initialize it registers a CraftResponse listener and queues a
 * RequestUnlockedItems message, which goes out at ConnectionManager's next LateTick. A true result
 * from a request means only that the message was queued, not that anything was crafted.
 */
using System;
using Game.Managers.AsyncManager;
using Game.Managers.CraftManager.Signals;
using Game.Managers.ConnectionManager;
using Zenject;

namespace Game.Managers.CraftManager
{
    public class CraftManager : IInitializable, IDisposable
    {
        private readonly ConnectionManager.ConnectionManager _connectionManager;
        private readonly CraftAviabilityHandler              _craftAviabilityHandler;
        private readonly SignalBus                          _signalBus;

        public CraftManager(ConnectionManager.ConnectionManager connectionManager,
                            CraftAviabilityHandler              craftAviabilityHandler,
                            SignalBus                          signalBus)
        {
            _connectionManager      = connectionManager;
            _craftAviabilityHandler = craftAviabilityHandler;
            _signalBus              = signalBus;
        }

        public void Dispose()
        {
            // Passing the method group again matches the listener added in Initialize, because
            // delegates with the same target and method compare equal.
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.CraftResponse, OnCraftResponse);
        }

        /// <inheritdoc />
        public void Initialize()
        {
            _connectionManager.ListenMessage(ServerDefinitions.MessageType.CraftResponse, OnCraftResponse);
            _connectionManager.SendMessage(new ServerDefinitions.NetworkMessage
                                           {
                                               MessageType = ServerDefinitions.MessageType.RequestUnlockedItems,
                                               Content     = new RequestUnlockedItems(),
                                           });
        }

        public bool IsHidden(CraftConfiguration.CraftDef def)
        {
            return _craftAviabilityHandler.IsHidden(def);
        }

        /// <summary>
        /// Throws KeyNotFoundException, via the handler, for types missing from the loaded craft
        /// configuration.
        /// </summary>
        public bool IsCanCraft(ServerDefinitions.ItemType itemType)
        {
            return _craftAviabilityHandler.IsAviable(itemType);
        }

        public bool IsCanCraft(CraftConfiguration.CraftDef craftDef)
        {
            return IsCanCraft(craftDef.ItemType);
        }

        /// <summary>
        /// Single-item variant: it always asks for count 1 with Id 0 and sends no analytics event.
        /// </summary>
        public bool RequestCraft(CraftConfiguration.CraftDef def)
        {
            if (IsCanCraft(def))
            {
                _connectionManager.SendMessage(new ServerDefinitions.NetworkMessage
                                               {
                                                   Content = new InputCraftRequest
                                                             {
                                                                 Id       = 0,
                                                                 ItemType = (uint)def.ItemType,
                                                                 Count    = 1,
                                                             },
                                                   MessageType = ServerDefinitions.MessageType.InputCraftRequest,
                                               });
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fires a craft analytics event named with the lowercased enum name before queuing the
        /// request. The count is cast to uint without checks, so 3 is sent as 3.
        /// </summary>
        public bool RequestCraft(CraftConfiguration.CraftDef def, int count)
        {
            if (IsCanCraft(def))
            {
                _signalBus.Fire(new SimpleAnalyticsSignal
                                {
                                    Category  = "craft",
                                    Action    = def.ItemType.ToString().ToLower(),
                                    EventName = "craft",
                                    Parameters = new System.Collections.Generic.Dictionary<string, string>()
                                    {
                                        { "target", def.ItemType.ToString().ToLower() }
                                    }
                                });
                _connectionManager.SendMessage(new ServerDefinitions.NetworkMessage
                                               {
                                                   Content = new InputCraftRequest
                                                             {
                                                                 Id       = 0,
                                                                 ItemType = (uint)def.ItemType,
                                                                 Count    = (uint)count,
                                                             },
                                                   MessageType = ServerDefinitions.MessageType.InputCraftRequest,
                                               });
                return true;
            }

            return false;
        }

        private void OnCraftResponse(ServerDefinitions.NetworkMessage obj)
        {
        }
    }
}
