/*
 * Drives which UI windows are visible, based on the game state and on window hotkeys. Initialize
 * subscribes to GameStateChangedSignal, applies the current state once as if it had just changed,
 * and then caches the window references that Tick reads, so Tick depends on Initialize having run.
 * OnGameStateChanged swaps whole sets of windows for the Spectating, Gameplay and GameOver states
 * and leaves the UI untouched for any other state. Tick runs only during Gameplay and turns key
 * presses into window button clicks or WindowManager Show and Hide calls. Dispose removes the
 * subscription.
 */
using System;
using Game.Managers.AsyncManager;
using Game.Managers.BuildingManager;
using Game.Managers.BuildingManager.Interfaces;
using Game.Managers.FadeManager;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.InputManager;
using Game.UI.ColdTemperature;
using Game.UI.Layouts;
using Game.UI.Windows.AuthWindow;
using Game.UI.Windows.BuildingWindow;
using Game.UI.Windows.BulletDisplay;
using Game.UI.Windows.CraftWindow;
using Game.UI.Windows.DeadWindow;
using Game.UI.Windows.InventoryWindow.Views;
using Game.UI.Windows.MapWindow;
using Game.UI.Windows.RespawnWindowStandalone;
using Game.UI.Windows.ShopWindow;
using Game.UI.Windows.SettingsWindow;
using Game.UI.Windows.TeamWindow;
using Game.UI.Windows.UIChatInput;
using Zenject;

namespace Game.UI.Windows.Handlers
{
	public class UIGameStateHandler : IInitializable, ITickable, IDisposable
	{
		private readonly IBuildingCursor _buildingCursor;
		private readonly BuildingRadius _buildingRadius;
		private BuildingWindow.BuildingWindow _buildingWindow;
		private readonly BuildingsWindowButton _buildingWindowButton;
		private CraftWindow.CraftWindow _craftWindow;
		private readonly CraftWindowButton _craftWindowButton;
		private readonly FadeManager _fadeManager;
		private readonly GameManager _gameManager;
		private UIGenericInputWindow _genericInputWindow;
		private readonly IInputManager _inputManager;
		private InventoryView _inventoryView;
		private MapWindow.MapWindow _mapWindow;
		private readonly MapWindowButton _mapWindowButton;
		private ShopWindow.ShopWindow _shopWindow;
		private readonly ShopWindowButton _shopWindowButton;
		private readonly SignalBus _signalBus;
		private TeamWindow.TeamWindow _teamWindow;
		private readonly TeamWindowButton _teamWindowButton;
		private UIChatInputWindow _uiChatInputWindow;
		private UIIngameSettingsWindow _uiIngameSettingsWindow;
		private readonly WindowManager _windowManager;

		/// <summary>
		/// Only services and the five hotkey buttons arrive here; the window fields stay null until
		/// Initialize fetches them from the WindowManager.
		/// </summary>
		public UIGameStateHandler(
			WindowManager windowManager,
			SignalBus signalBus,
			GameManager gameManager,
			IInputManager inputManager,
			IBuildingCursor buildingCursor,
			FadeManager fadeManager,
			BuildingRadius buildingRadius,
			BuildingsWindowButton buildingWindowButton,
			CraftWindowButton craftWindowButton,
			TeamWindowButton teamWindowButton,
			MapWindowButton mapWindowButton,
			ShopWindowButton shopWindowButton)
		{
			this._teamWindowButton = teamWindowButton;
			this._mapWindowButton = mapWindowButton;
			this._buildingCursor = buildingCursor;
			this._fadeManager = fadeManager;
			this._buildingRadius = buildingRadius;
			this._buildingWindowButton = buildingWindowButton;
			this._craftWindowButton = craftWindowButton;
			this._shopWindowButton = shopWindowButton;
			this._windowManager = windowManager;
			this._signalBus = signalBus;
			this._gameManager = gameManager;
			this._inputManager = inputManager;
		}

		public void Dispose()
		{
			// Pairs with the Subscribe in Initialize, so the handler stops reacting to state
			// changes after disposal.
			this._signalBus.Unsubscribe<GameStateChangedSignal>(this.OnGameStateChanged);
		}

		public void Initialize()
		{
			this._signalBus.Subscribe<GameStateChangedSignal>(this.OnGameStateChanged);
			// Replays the current state, using the same value as both current and previous, so the
			// UI matches a state that was set before this handler subscribed. OnGameStateChanged
			// uses only the WindowManager and injected services, not the window fields filled
			// below, which is why this call can come first.
			this.OnGameStateChanged(new GameStateChangedSignal
			{
				CurrentGameState = this._gameManager.GetCurrentState(),
				PreviousGameState = this._gameManager.GetCurrentState()
			});
			this._genericInputWindow = this._windowManager.GetWindow<UIGenericInputWindow>();
			this._buildingWindow = this._windowManager.GetWindow<BuildingWindow.BuildingWindow>();
			this._craftWindow = this._windowManager.GetWindow<CraftWindow.CraftWindow>();
			this._shopWindow = this._windowManager.GetWindow<ShopWindow.ShopWindow>();
			this._inventoryView = this._windowManager.GetWindow<InventoryView>();
			this._uiChatInputWindow = this._windowManager.GetWindow<UIChatInputWindow>();
			this._mapWindow = this._windowManager.GetWindow<MapWindow.MapWindow>();
			this._teamWindow = this._windowManager.GetWindow<TeamWindow.TeamWindow>();
			this._uiIngameSettingsWindow = this._windowManager.GetWindow<UIIngameSettingsWindow>();
		}

		public void Tick()
		{
			// All hotkeys are ignored outside Gameplay.
			if (_gameManager.GetCurrentState() == GameState.Gameplay)
			{
				// This is sampled once per tick, before any key is handled, so a window opened or
				// closed by one branch below does not change the checks of later branches in the
				// same tick. For example, if the inventory key and the chat key are both pressed
				// while nothing is open, both windows are shown.
				bool isAnyWindowShowing = this._buildingWindow.IsShowing() ||
				                   this._craftWindow.IsShowing() ||
				                   this._genericInputWindow.IsShowing() ||
				                   this._shopWindow.IsShowing() ||
				                   this._inventoryView.IsShowing() ||
				                   this._uiChatInputWindow.IsShowing() ||
				                   this._mapWindow.IsShowing() ||
				                   this._teamWindow.IsShowing() ||
				                   this._uiIngameSettingsWindow.IsShowing();

				// Toggles the inventory: a press closes it if it is open, and opens it only when
				// no listed window is showing.
				if (this._inputManager.IsOpenInventoryButtonWasPressed())
				{
					if (this._inventoryView.IsShowing())
					{
						this._windowManager.Hide<InventoryView>();
					}
					else if (!isAnyWindowShowing)
					{
						this._windowManager.Show<InventoryView>();
					}
				}

				if (this._inputManager.IsOpenBuildingWindowButtonWasPressed())
				{
					// Building, craft and shop can be reached from one another. The click goes
					// through when nothing is open or when any of those three is showing, and is
					// dropped when only other windows, such as inventory or map, are showing.
					if (!isAnyWindowShowing || this._buildingWindow.IsShowing() || this._craftWindow.IsShowing() || this._shopWindow.IsShowing())
					{
						this._buildingWindowButton.Click();
					}
				}

				if (this._inputManager.IsOpenTeamWindowButtonPressed())
				{
					if (!isAnyWindowShowing || this._teamWindow.IsShowing())
					{
						// The key is ignored while the team window reports input focus, even when
						// the team window is the one showing.
						if (!this._teamWindow.IsInputFocused())
						{
							this._teamWindowButton.Click();
						}
					}
				}

				if (this._inputManager.IsOpenMapWindowButtonPressed())
				{
					// && binds tighter than ||, so this reads: nothing is showing, or the map is
					// showing while the generic input window is not.
					if (!isAnyWindowShowing || this._mapWindow.IsShowing() && !this._genericInputWindow.IsShowing())
					{
						this._mapWindowButton.Click();
					}
				}

				if (this._inputManager.IsOpenCraftWindowButtonWasPressed())
				{
					if (!isAnyWindowShowing || this._craftWindow.IsShowing() || this._buildingWindow.IsShowing() || this._shopWindow.IsShowing())
					{
						this._craftWindowButton.Click();
					}
				}

				if (this._inputManager.IsOpenShopWindowButtonWasPressed())
				{
					if (!isAnyWindowShowing || this._craftWindow.IsShowing() || this._buildingWindow.IsShowing() || this._shopWindow.IsShowing())
					{
						this._shopWindowButton.Click();
					}
				}

				if (this._inputManager.IsOpenChatWindowButtonPressed())
				{
					// The chat key only opens chat; closing it is left to the cancel key.
					if (!isAnyWindowShowing)
					{
						this._windowManager.Show<UIChatInputWindow>();
					}
				}

				if (this._inputManager.IsCancelButtonWasPressed())
				{
					// Cancel closes at most one window per press: the first showing one in the
					// order building, craft, shop, inventory, chat, team, map, generic input,
					// settings. With map and generic input both open, the first press hides the
					// map and a second press hides the input window.
					if (this._buildingWindow.IsShowing())
					{
						this._windowManager.Hide<BuildingWindow.BuildingWindow>();
					}
					else if (this._craftWindow.IsShowing())
					{
						this._windowManager.Hide<CraftWindow.CraftWindow>();
					}
					else if (this._shopWindow.IsShowing())
					{
						this._windowManager.Hide<ShopWindow.ShopWindow>();
					}
					else if (this._inventoryView.IsShowing())
					{
						this._windowManager.Hide<InventoryView>();
					}
					else if (this._uiChatInputWindow.IsShowing())
					{
						this._windowManager.Hide<UIChatInputWindow>();
					}
					else if (this._teamWindow.IsShowing())
					{
						this._windowManager.Hide<TeamWindow.TeamWindow>();
					}
					else if (this._mapWindow.IsShowing())
					{
						this._windowManager.Hide<MapWindow.MapWindow>();
					}
					else if (this._genericInputWindow.IsShowing())
					{
						this._windowManager.Hide<UIGenericInputWindow>();
					}
					else if (this._uiIngameSettingsWindow.IsShowing())
					{
						this._windowManager.Hide<UIIngameSettingsWindow>();
					}
				}
			}
		}

		/// <summary>
		/// Only CurrentGameState is read; PreviousGameState has no effect here.
		/// </summary>
		private void OnGameStateChanged(GameStateChangedSignal signal)
		{
			// Spectating clears every gameplay window, HUD element and temperature display and
			// returns to the main menu layout.
			if (signal.CurrentGameState == GameState.Spectating)
			{
				this._buildingRadius.Hide();
				this._windowManager.Hide<InventoryPanelView>();
				this._windowManager.Hide<InventoryHatView>();
				this._windowManager.Hide<InventoryShieldView>();
				this._windowManager.Hide<InventoryView>();
				this._windowManager.Hide<BuildingWindow.BuildingWindow>();
				this._windowManager.Hide<CraftWindow.CraftWindow>();
				this._windowManager.Hide<ShopWindow.ShopWindow>();
				this._windowManager.Hide<BulletDisplay.BulletDisplay>();
				this._windowManager.Hide<UIHeartstoneDisplay>();
				this._windowManager.Hide<UIChatInputWindow>();
				this._windowManager.Hide<UIDeadWindow>();
				this._windowManager.Hide<UIRespawnWindow>();
				this._windowManager.Hide<UIGameLayout>();
				this._windowManager.Hide<MapWindow.MapWindow>();
				this._windowManager.Hide<TeamWindow.TeamWindow>();
				this._windowManager.Hide<UIColdTemperature>();
				this._windowManager.Hide<UIHotTemperature>();
				this._windowManager.Hide<UIIngameSettingsWindow>();
				this._windowManager.Hide<UIGenericInputWindow>();
				this._windowManager.Show<UIMainMenuLayout>();
			}
			else if (signal.CurrentGameState == GameState.Gameplay)
			{
				// Entering Gameplay sets the fade to alpha 0 and shows the game layout, the
				// inventory panel, the hat and shield slots and both temperature displays. It
				// hides the menu, dead, respawn, auth, chat, map and team windows. The inventory,
				// building, craft, shop and settings windows keep whatever visibility they had.
				this._buildingRadius.Hide();
				this._fadeManager.SetAlpha(0f);
				this._windowManager.Show<UIGameLayout>();
				this._windowManager.Show<InventoryPanelView>();
				this._windowManager.Show<InventoryHatView>();
				this._windowManager.Show<InventoryShieldView>();
				this._windowManager.Hide<UIMainMenuLayout>();
				this._windowManager.Hide<UIChatInputWindow>();
				this._windowManager.Hide<UIDeadWindow>();
				this._windowManager.Hide<UIRespawnWindow>();
				this._windowManager.Hide<MapWindow.MapWindow>();
				this._windowManager.Hide<AuthWindow.AuthWindow>();
				this._windowManager.Hide<TeamWindow.TeamWindow>();
				this._windowManager.Show<UIColdTemperature>();
				this._windowManager.Show<UIHotTemperature>();
			}
			else if (signal.CurrentGameState == GameState.GameOver)
			{
				// An active building placement is cancelled, and the building radius hidden, only
				// when the cursor is showing.
				if (this._buildingCursor.IsShowing())
				{
					this._buildingRadius.Hide();
					this._buildingCursor.Cancel();
				}

				this._windowManager.Hide<UIGameLayout>();
				this._windowManager.Hide<TeamWindow.TeamWindow>();
				this._windowManager.Hide<InventoryPanelView>();
				this._windowManager.Hide<InventoryHatView>();
				this._windowManager.Hide<InventoryShieldView>();
				this._windowManager.Hide<InventoryView>();
				this._windowManager.Hide<BuildingWindow.BuildingWindow>();
				this._windowManager.Hide<CraftWindow.CraftWindow>();
				this._windowManager.Hide<ShopWindow.ShopWindow>();
				this._windowManager.Hide<UIMainMenuLayout>();
				this._windowManager.Hide<UIChatInputWindow>();
				this._windowManager.Hide<MapWindow.MapWindow>();
				// The dead window is the only window shown on GameOver.
				this._windowManager.Show<UIDeadWindow>();
				this._windowManager.Hide<AuthWindow.AuthWindow>();
				this._windowManager.Hide<UIColdTemperature>();
				this._windowManager.Hide<UIHotTemperature>();
				this._windowManager.Hide<UIGenericInputWindow>();

				// Reports the death through the SignalBus each time GameOver is applied, including
				// the replay in Initialize if the game is already over.
				this._signalBus.Fire(new SimpleAnalyticsSignal { Category = "general", Action = "player_dead", EventName = "player_dead" });
			}
		}
	}
}
