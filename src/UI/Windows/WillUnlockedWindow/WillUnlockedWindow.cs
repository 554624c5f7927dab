/*
 * Lists the recipes that the next unlock step will make available and refreshes them when the
 * server reports a rank update. Construct registers the window, subscribes to login and logout
 * signals, listens for RankUpdated messages and starts hidden; logout hides it. On a rank above
 * the last one seen, the pooled recipe rows go back to the pool and are rebuilt from the next
 * unlock definition. Building entries come from the building configuration and item entries from
 * the craft configuration, each with an icon, a localized name and a level header. The window then
 * fades in if it was closed, and OnDestroy removes the message listener.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Game.Helpers;
using Game.Managers.AuthManager.Signals;
using Game.Managers.BuildingManager;
using Game.Managers.ConnectionManager;
using Game.Managers.CraftManager;
using Game.Managers.SpriteAtlasManager;
using Game.Systems.LocalizationSystem;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.WillUnlockedWindow
{
    public class WillUnlockedWindow : MonoBehaviour, IWindow
    {
        #region Injections

        private BuildingAviabilityHandler _buildingAviabilityHandler;
        private BuildingConfiguration _buildingConfiguration;
        private CanvasGroup _canvasGroup;
        private ConnectionManager _connectionManager;
        private CraftAviabilityHandler _craftAviabilityHandler;
        private CraftConfiguration _craftConfiguration;
        /// <summary>
        /// Visibility is tracked in this flag, set by Show and Hide, rather than read from
        /// activeSelf.
        /// </summary>
        private bool _isShowing;
        private LocalizationSystem _localizationSystem;
        private WillUnlockedRecipe.Pool _pool;
        private SignalBus _signalBus;
        private SpriteLoader _spriteLoader;
        private UnlockedConfiguration _unlockedConfiguration;

        #endregion

        /// <summary>
        /// Unlocked items
        /// </summary>
        private readonly List<WillUnlockedRecipe> _unlockedRecipes = new List<WillUnlockedRecipe>();

        /// <summary>
        /// Current level
        /// </summary>
        private int _currentLevel = -1;

        /// <summary>
        /// Set in OnDestroy, so a RankUpdated message that arrives afterwards only unregisters the
        /// listener.
        /// </summary>
        private bool _destroyed;

        /// <summary>
        /// Show window
        /// </summary>
        public void Show(params object[] args)
        {
            gameObject.SetActive(true);
            // DOComplete finishes any tween still running on the canvas group before the new
            // 0.2-second fade to full opacity starts.
            _canvasGroup.DOComplete();
            _canvasGroup.DOFade(1.0f, 0.2f);
            
            _isShowing = true;
        }

        /// <summary>
        /// Hide window
        /// </summary>
        public void Hide()
        {
            // Hiding deactivates the window at once, with no fade-out.
            gameObject.SetActive(false);
            _isShowing = false;
        }

        /// <summary>
        /// Is currently showing
        /// </summary>
        /// <returns></returns>
        public bool IsShowing()
        {
            return _isShowing;
        }

        private void OnDestroy()
        {
            _destroyed = true;
            _signalBus?.TryUnsubscribe<UserAuthenticatedSignal>(OnUserAuthenticated);
            _signalBus?.TryUnsubscribe<UserLoggedOutSignal>(OnUserLoggedOut);

            // Pairs with the ListenMessage in Construct; without it, the connection manager would
            // keep calling OnRankUpdated on this destroyed window.
            _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.RankUpdated, OnRankUpdated);
        }

        /// <summary>
        /// Inject dependencies
        /// </summary>
        [Inject]
        public void Construct(
            WindowManager windowManager,
            SignalBus signalBus,
            WillUnlockedRecipe.Pool pool,
            UnlockedConfiguration unlockedConfiguration,
            ConnectionManager connectionManager,
            LocalizationSystem localizationSystem,
            SpriteLoader spriteLoader,
            BuildingConfiguration buildingConfiguration,
            CraftConfiguration craftConfiguration,
            BuildingAviabilityHandler buildingAviabilityHandler,
            CraftAviabilityHandler craftAviabilityHandler
            )
        {
            _localizationSystem = localizationSystem;
            _signalBus = signalBus;
            _spriteLoader = spriteLoader;
            _pool = pool;
            _unlockedConfiguration = unlockedConfiguration;
            _buildingConfiguration = buildingConfiguration;
            _craftConfiguration = craftConfiguration;
            _craftAviabilityHandler = craftAviabilityHandler;
            _buildingAviabilityHandler = buildingAviabilityHandler;
            windowManager.RegisterWindow(this);
            _signalBus.Subscribe<UserAuthenticatedSignal>(OnUserAuthenticated);
            _signalBus.Subscribe<UserLoggedOutSignal>(OnUserLoggedOut);

            _connectionManager = connectionManager;

            _connectionManager.ListenMessage(ServerDefinitions.MessageType.RankUpdated, OnRankUpdated);
            _canvasGroup = GetComponent<CanvasGroup>();
            _isShowing = true;
            // Hide runs last, after every field is set, so the window starts inactive and
            // IsShowing reports false.
            Hide();
        }

        private void OnUserLoggedOut()
        {
            // Only hides the window; _currentLevel and the spawned rows stay, so after the next
            // login the list is rebuilt only for a rank above the last one seen.
            Hide();
        }

        private void OnUserAuthenticated()
        {
        }

        private void OnRankUpdated(ServerDefinitions.NetworkMessage obj)
        {
            // Unity's == treats a destroyed object as null, so this catches a message that arrives
            // after destruction, and OnDestroy is called directly to remove the listener.
            if (gameObject == null)
            {
                OnDestroy();
                return;
            }

            if (_destroyed == false)
            {
                var rankUpdated = (RankUpdated)obj.Content;

                // Only a higher level triggers a rebuild. _currentLevel starts at -1, so the first
                // update with level 0 or more always rebuilds, while repeated or lower levels are
                // ignored.
                if (rankUpdated.Level > _currentLevel)
                {
                    _unlockedRecipes.ForEach(x =>
                    {
                        // Only active rows are despawned before the list is cleared.
                        if (x.IsActive)
                            _pool.Despawn(x);
                    });
                    _unlockedRecipes.Clear();

                    _currentLevel = rankUpdated.Level;

                    // Example: a rank level of 3 sets _currentLevel to 3 and asks for the next
                    // definition from 4 on; each header then shows next.Item1 + 1.
                    var next = _unlockedConfiguration.GetNextUnlockedDefinition(_currentLevel + 1);

                    // The null-conditional calls skip both loops when there is no further
                    // definition, which leaves the list empty.
                    next?.Item2?.EntityTypes.ForEach(type =>
                    {
                        var unlockedDef = _buildingConfiguration.GetBuildingDefinition(type);
                        // Icons are looked up by the lower-cased type name: in the "EntitiesIcons"
                        // atlas for buildings and in "Inventory" for items.
                        var sprite = _spriteLoader.GetSpriteFromAtlas("EntitiesIcons", type.ToString().ToLower());
                        _unlockedRecipes.Add(_pool.Spawn(sprite, _localizationSystem._(unlockedDef.Header), _localizationSystem._(
                            "ui.willunblockedrecipe.header", (next.Item1 + 1).ToString())));
                    });
                    next?.Item2?.ItemTypes.ForEach(type =>
                    {
                        var unlockedDef = _craftConfiguration.GetDefinition(type);
                        var sprite = _spriteLoader.GetSpriteFromAtlas("Inventory", type.ToString().ToLower());
                        _unlockedRecipes.Add(_pool.Spawn(sprite, _localizationSystem._(unlockedDef.Header), _localizationSystem._(
                            "ui.willunblockedrecipe.header", (next.Item1 + 1).ToString())));
                    });

                    // The window opens only when a next definition exists and the window is not
                    // already showing; with no definition, it keeps its current state.
                    if (next != null && !IsShowing())
                        Show();
                }
            }
            else
                _connectionManager.UnlistenMessage(ServerDefinitions.MessageType.RankUpdated, OnRankUpdated);
        }
    }
}
