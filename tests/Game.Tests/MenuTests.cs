/*
 * Drives a whole game Player against StandInServer instances through its own windows, buttons and
 * sliders, then checks game states, window visibility, shown texts, PlayerPrefs keys and what the
 * servers report. Each test instance points Console.Out at a synchronized StringWriter, so lines
 * such as Application.OpenURL calls and server log lines can be searched with Log(); Dispose puts
 * the console back. Most tests call StartAndSpectate first, which builds the Player and waits for
 * a fresh game scene in Spectating, and then Login or PressLogin to enter play. Restarts dispose
 * the Player and call PlayerLoopDriver.Reset before the next Setup, while PlayerPrefs carry over.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Game.Managers.AsyncManager;
using Game.Managers.AudioManager;
using Game.Managers.AuthManager;
using Game.Managers.ConnectionManager;
using Game.Managers.GameManager;
using Game.UI;
using Game.UI.GameCanvas;
using Game.UI.GlobalCanvas;
using Game.UI.PremiumMarket;
using Game.UI.Windows;
using Game.UI.Windows.AuthWindow;
using Game.UI.Windows.BottomGameBanner;
using Game.UI.Windows.ExitGameWindow;
using Game.UI.Windows.ExitMenuWindow;
using Game.UI.Windows.FeaturedYoutuberWindow;
using Game.UI.Windows.LoginWindow;
using Game.UI.Windows.SettingsWindow;
using Game.UI.Windows.ShopWindow;
using Game.UI.Windows.SkinSelector;
using Server;
using ServerDefinitions;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xsolla.Store;
using Xunit;
using Zenject;

namespace Game.Tests
{
    // The menu, account and server jobs, each from the Player's start through the game's own windows and buttons.
    public class MenuTests : GameTest
    {
        /// <summary>
        /// Kept so Dispose can put the process-wide Console.Out back; without it every later test
        /// would keep writing into this instance's buffer.
        /// </summary>
        private readonly TextWriter _stdout = Console.Out;
        /// <summary>
        /// Collects all console output of one test; xUnit builds a new instance per test, so each
        /// test starts with an empty log.
        /// </summary>
        private readonly StringWriter _log = new StringWriter();
        /// <summary>
        /// Synchronized wrapper around _log; its members lock on the wrapper itself, the same
        /// object Log() locks, so a read never overlaps a write.
        /// </summary>
        private readonly TextWriter _logWriter;

        public MenuTests()
        {
            // What the game logs (Application.OpenURL among it) is read back from here.
            _logWriter = TextWriter.Synchronized(_log);
            // Console.SetOut is global to the process, so this redirection lasts until Dispose
            // restores _stdout.
            Console.SetOut(_logWriter);
        }

        public override void Dispose()
        {
            // Base teardown runs first, while output still goes to the buffer, and only then is
            // the saved writer restored.
            base.Dispose();
            Console.SetOut(_stdout);
        }

        private string Log()
        {
            // Locking the synchronized writer waits out any write in progress. The text is
            // cumulative, so callers take Last of the matching lines to get the newest one.
            lock (_logWriter)
            {
                return _log.ToString();
            }
        }

        /// <summary>
        /// Resolved anew on each access from the current _player, so it stays right after a restart
        /// replaces the Player.
        /// </summary>
        private GameManager GameManager => _player.Context.Container.Resolve<GameManager>();

        private void StartAndSpectate()
        {
            _player = Player.Player.Setup();
            Spectate();
        }

        // Waits for Spectating in a game scene loaded after this call.
        private void Spectate()
        {
            // Captured before waiting, so a game scene that was already Spectating before the call
            // does not end the wait; with no game scene yet, old is null and any loaded one
            // counts.
            Zenject.SceneContext old = _player.SceneContexts.GetValueOrDefault("game");
            RunUntil(() => GameManager.GetCurrentState() == GameState.Spectating && _player.SceneContexts.GetValueOrDefault("game") is var game && game != null && game != old);
        }

        // Types the nickname and presses the login button, without waiting for the spawn.
        private void PressLogin(string nickname)
        {
            // onClick.Invoke calls the listeners whatever the button's state, so waiting for the
            // window and an interactable button keeps the press to a moment a user could make it.
            var login = Game.Resolve<UILoginWindow>();
            var button = Field<Button>(login, "_button");
            RunUntil(() => login.IsShowing() && button.interactable);
            // The nickname is written straight into the private input field before the click reads
            // it.
            Field<TMP_InputField>(login, "_inputField").text = nickname;
            button.onClick.Invoke();
        }

        // The provider button of the auth window, then (after what the user does meanwhile) the sign-in address opened
        // as the browser would.
        private void SignInWithGoogle(Action meanwhile = null)
        {
            // Login opens the auth window, asserted next; GoogleLogin then writes the sign-in
            // address through Application.OpenURL into the log.
            Game.Resolve<LoginButton>().Login();
            Assert.True(Game.Resolve<AuthWindow>().IsShowing());
            Game.Resolve<AuthWindow>().GoogleLogin();
            // The newest matching line is taken, since the log keeps earlier sign-ins. Splitting
            // on colon-space keeps the address whole, because the scheme's colon has no space
            // after it.
            string url = Log().Split('\n').Last(l => l.Contains("Application.OpenURL: http://auth.game-backend.example/signin/google/")).Split(": ")[1].Trim();
            // Runs between opening the address and completing it, so the test can act while the
            // sign-in is still pending.
            meanwhile?.Invoke();
            using (var http = new HttpClient())
            {
                // Requesting the address completes the sign-in as a browser visit would; .Result
                // blocks the test until the response comes.
                Assert.True(http.GetAsync(url).Result.IsSuccessStatusCode);
            }
            // The login button hiding is the sign that an account is signed in.
            RunUntil(() => !Game.Resolve<LoginButton>().IsShowing());
        }

        [Fact]
        public void PickingTheOtherServerReconnectsThereAndALoginLandsThere()
        {
            // Group(Port, 0) gives the servers that show in the dropdown as local-1 and local-2.
            StandInServer[] servers = StandInServer.Group(Port, 0);
            try
            {
                Array.ForEach(servers, s => s.Start());
                StartAndSpectate();
                var connection = _player.Context.Container.Resolve<ConnectionManager>();
                string current = connection.GetCurrentServer().Label;
                var dropdown = Game.Resolve<UI.UIServerList.UIServerList>().GetComponentInChildren<TMP_Dropdown>();
                // Four rows: a grey header with the player count, one row per server and a total
                // row.
                RunUntil(() => dropdown.options.Count == 4);
                // Server rows are cut to their first nine characters, such as local-1 with a space
                // and an opening parenthesis, so the rest of each row is not compared.
                Assert.Equal(new[] { "<color=#888>[local - 0 players]</color>", "local-1 (", "local-2 (", "[Total players: 0]" },
                    dropdown.options.Select(o => o.text.StartsWith("local") ? o.text.Substring(0, 9) : o.text));

                // The current server's row: the game stays where it is.
                dropdown.onValueChanged.Invoke(dropdown.options.FindIndex(o => o.text.StartsWith(current)));
                // Thirty frames after choosing the row the game is already on, the connection
                // still reads Connected.
                RunFrames(30);
                Assert.Equal(ConnectionManager.EState.Connected, connection.GetState());

                // Of the two servers, the one the game is not on.
                StandInServer other = servers.Single(s => s.Label != current);
                // Unlike the direct onValueChanged call above, this sets the dropdown's value, and
                // the change of value fires its listener.
                dropdown.value = dropdown.options.FindIndex(o => o.text.StartsWith(other.Label));
                // Spectate waits for a new game scene, so it returns only once the switch has
                // loaded one.
                Spectate();
                Login("Switcher");
                Assert.Equal(other.Label, connection.GetCurrentServer().Label);
                // The login reached the other server and the first one has no client left, so the
                // old connection was closed.
                Assert.Equal(1, other.ClientCount);
                Assert.Equal(0, servers.Single(s => s.Label == current).ClientCount);
            }
            finally
            {
                // In finally so every server releases Port even when an assertion fails.
                Array.ForEach(servers, s => s.Dispose());
            }
        }

        [Fact]
        public void ALockdownAndABanAnswerTheLoginWithTheirMessagesAndAKickedClientConnectsAgain()
        {
            using (var server = new StandInServer(Port))
            {
                server.Start();
                StartAndSpectate();
                var message = Game.Resolve<UIMessageWindow>();
                // Read once; the same text component carries both messages below.
                var text = Field<TextMeshProUGUI>(message, "_text");

                // Lockdown with a reason: the login is refused and the reason follows a fixed
                // prefix in the message window.
                server.Command("lockdown Back in five minutes");
                PressLogin("Outlaw");
                RunUntil(() => message.IsShowing());
                Assert.Equal("The server is locked down: Back in five minutes", text.text);
                // OK hides the window at once, without frames run.
                Field<Button>(message, "_okButton").onClick.Invoke();
                Assert.False(message.IsShowing());

                // A bare lockdown command then a ban: the next login gets the ban message, not the
                // lockdown one.
                server.Command("lockdown");
                server.Command("ban Outlaw");
                PressLogin("Outlaw");
                RunUntil(() => message.IsShowing());
                Assert.Equal("You are banned from this server.", text.text);
                // The refused login leaves the game in Spectating.
                Assert.Equal(GameState.Spectating, GameManager.GetCurrentState());

                // A kick: the reason is logged, the saved key deleted, and the game connects again.
                PlayerPrefs.SetString("qkey", "saved-key");
                // The key saved just above lets the check below show the kick deleting it; kick 1
                // addresses the server's client 1, this game's connection.
                server.Command("kick 1 Too loud");
                // The reconnect loads a new game scene, which Spectate waits for.
                Spectate();
                Assert.Contains("Kicked by server: Too loud", Log());
                Assert.False(PlayerPrefs.HasKey("qkey"));
            }
        }

        [Fact]
        public void ATerminatedConnectionStaysTerminated()
        {
            using (var server = new StandInServer(Port))
            {
                server.Start();
                StartAndSpectate();
                Login("Goner");

                // terminate names the player by nickname and moves the game to Terminate.
                server.Command("terminate Goner");
                RunUntil(() => GameManager.GetCurrentState() == GameState.Terminate);
                // Longer than the Disconnected state's wait before it connects again.
                RunFrames(300);
                // Still Terminate and the connection still Disconnected: no reconnect was made.
                Assert.Equal(GameState.Terminate, GameManager.GetCurrentState());
                Assert.Equal(ConnectionManager.EState.Disconnected, _player.Context.Container.Resolve<ConnectionManager>().GetState());
            }
        }

        [Fact]
        public void TheExitMenuButtonAsksFirstThenYesReturnsToTheMenuAndTheQuitWindowQuits()
        {
            using (var server = new StandInServer(Port))
            {
                server.Start();
                StartAndSpectate();
                Login("Leaver");
                // The exit button is found on the game canvas and clicked through its Button, as a
                // tap would.
                var exitButton = Game.Resolve<UIGameCanvas>().GetComponentInChildren<ExitMenuButton>().GetComponent<Button>();
                var window = Game.Resolve<UIExitMenuWindow>();

                exitButton.onClick.Invoke();
                Assert.True(window.IsShowing());
                // No hides the window and play goes on in Gameplay.
                window.NoButton.onClick.Invoke();
                Assert.False(window.IsShowing());
                Assert.Equal(GameState.Gameplay, GameManager.GetCurrentState());

                exitButton.onClick.Invoke();
                // Yes leaves play: a new game scene is awaited, the login window shows and the
                // session key is gone.
                window.YesButton.onClick.Invoke();
                Spectate();
                Assert.True(Game.Resolve<UILoginWindow>().IsShowing());
                Assert.False(PlayerPrefs.HasKey("session"));

                // The quit window: No hides it, Yes asks the application to quit.
                var quit = Game.Resolve<UIExitGameWindow>();
                // Shown through the WindowManager before each answer, since No hides it.
                Game.Resolve<WindowManager>().Show<UIExitGameWindow>();
                quit.NoButton.onClick.Invoke();
                Assert.False(quit.IsShowing());
                // QuitRequested stays false after No and is set after Yes.
                Assert.False(PlayerLoopDriver.QuitRequested);
                Game.Resolve<WindowManager>().Show<UIExitGameWindow>();
                quit.YesButton.onClick.Invoke();
                Assert.True(PlayerLoopDriver.QuitRequested);
            }
        }

        [Fact]
        public void TheSecondAvailableSkinIsTheOneThatOthersSee()
        {
            using (var server = new StandInServer(Port))
            {
                server.Start();
                StartAndSpectate();
                var selector = Game.Resolve<SkinSelectorWindow>();
                // Default, Knight (locked) and Viking: the second available skin is the Viking.
                RunUntil(() => selector.SkinDisplay.Skeleton.Skin != null);
                // Waits first for the display to load a skin, then presses forward until the
                // selector sits at index 1.
                while (selector.CurrentSkinIdx != 1)
                {
                    selector.ForwardButton.onClick.Invoke();
                }
                Assert.Equal("viking", selector.SkinDisplay.Skeleton.Skin.Name);

                // A second client on the same server, recording every message it receives.
                using (var other = new RemotePlayer(Port))
                {
                    Login("Viking");
                    RunUntil(() => Appearances(other).Any());
                    // The replicated skin index is the Viking's SkinType value, not the selector's
                    // position 1.
                    Assert.Equal((int)SkinType.Viking, Appearances(other).Last().SkinIdx.Value);
                    var entities = Game.Resolve<Game.Managers.EntityManager.EntityManager>();
                    RunUntil(() => entities.PlayerEntity != null);
                    // The player's own entity shows the skin too, read from its Spine skeleton.
                    RunUntil(() => ((Game.Managers.EntityManager.Entities.BaseEntity)entities.PlayerEntity).GetComponent<Spine.Unity.SkeletonAnimation>().skeleton.Skin?.Name == "viking");
                }
            }
        }

        /// <summary>
        /// Goes through what the other client received: ReplicateAdd messages for player entities,
        /// each nested component message decoded with MessageCodec, keeping the appearance ones.
        /// The query is lazy, so each RunUntil evaluation sees messages received since the last.
        /// </summary>
        private static IEnumerable<AppearanceComponentRepl> Appearances(RemotePlayer other)
        {
            var codec = new MessageCodec();
            return other.Received.Select(m => m.Content).OfType<ReplicateAdd>().Where(a => a.Type == (uint)EntityType.Player)
                .SelectMany(a => a.Messages).Select(m => codec.Decode(m.Msg.ToByteArray()).Content).OfType<AppearanceComponentRepl>();
        }

        [Fact]
        public void SigningInShowsTheAccountAndASavedKeySignsInAgain()
        {
            using (var server = new StandInServer(Port))
            {
                server.Start();
                // A saved key that the server never issued: the game stays a guest.
                PlayerPrefs.SetString("qkey", "not-issued-here");
                StartAndSpectate();
                // The saved key fails, as the log shows, and the guest view stays: login button
                // shown and widget content locked.
                RunUntil(() => Log().Contains("Authorization failed!"));
                var widget = Game.Resolve<AuthWidget>();
                Assert.True(Game.Resolve<LoginButton>().IsShowing());
                Assert.True(widget.LockContent.activeSelf);

                // Signed in during play, the coins stay the server's count, and a log pack costs one of them.
                SignInWithGoogle(() => Login("Signer"));
                // The coin counter's private text, 30 at the start of play.
                var coins = Field<TextMeshProUGUI>(Game.Resolve<UIGameCanvas>().GetComponentInChildren<UICoinDisplay>(), "_text");
                Assert.Equal("30", coins.text);
                Game.Resolve<ShopWindowButton>().GetComponent<Button>().onClick.Invoke();
                // Opens the shop, picks the category named resources and buys its recipe; the
                // counter then drops by one, from 30 to 29.
                Game.Resolve<ShopCategoryList>().GetComponentsInChildren<ShopCategoryButton>()
                    .Single(c => Field<string>(c, "_categoryName") == "resources").GetComponent<Button>().onClick.Invoke();
                Game.Resolve<ShopRecipeButton>().GetComponent<Button>().onClick.Invoke();
                RunUntil(() => coins.text == "29");
                Assert.False(widget.LockContent.activeSelf);
                Assert.True(widget.UnlockContent.activeSelf);
                string name = Game.Resolve<UIUserNameDisplay>().GetComponent<TextMeshProUGUI>().text;
                // The name is google user and a number, and the ID display shows that number: a
                // name ending in 17 gives ID: 17.
                Assert.Matches("^google user [0-9]+$", name);
                Assert.Equal("ID: " + name.Split(' ').Last(), Game.Resolve<UIUserIDDisplay>().GetComponent<TextMeshProUGUI>().text);

                // The next start signs in with the saved key.
                _player.Dispose();
                // Reset before Setup so the new Player starts on a fresh player loop; PlayerPrefs,
                // with the saved key, carry over.
                PlayerLoopDriver.Reset();
                StartAndSpectate();
                RunUntil(() => !Game.Resolve<LoginButton>().IsShowing());
                Assert.Equal(name, Game.Resolve<UIUserNameDisplay>().GetComponent<TextMeshProUGUI>().text);

                // Logout brings back the login button and locked content, empties the name and
                // deletes the saved key.
                Game.Resolve<LogoutButton>().Logout();
                RunUntil(() => Game.Resolve<LoginButton>().IsShowing());
                Assert.True(Game.Resolve<AuthWidget>().LockContent.activeSelf);
                Assert.Equal("", Game.Resolve<UIUserNameDisplay>().GetComponent<TextMeshProUGUI>().text);
                Assert.False(PlayerPrefs.HasKey("qkey"));
            }
        }

        [Fact]
        public void TheMarketListsTheCatalogAGuestsBuyAsksForSignInAndAnOrderStaysUnpaid()
        {
            using (var server = new StandInServer(Port))
            {
                server.Start();
                // Deleted so the test starts as a guest whatever an earlier test saved.
                PlayerPrefs.DeleteKey("qkey");
                StartAndSpectate();
                var page = Game.Resolve<UIGameCanvas>().GetComponentInChildren<PremiumMarketItemsPage>();
                // The page's own container holds one widget per catalog item.
                RunUntil(() => page.GetComponentsInChildren<PremiumItemWidget>().Length == 2);
                // The widgets' container is a direct child of the page.
                Assert.Equal(page.transform, page.WidgetsContainer.parent);
                // Single: exactly one widget carries this SKU.
                var pack = page.WidgetsContainer.GetComponentsInChildren<PremiumItemWidget>().Single(w => w.Sku == "premium_pack");
                Assert.Equal("Premium pack", pack.NameText.text);
                Assert.Equal("4.99 USD", pack.PriceText.text);
                Assert.Equal("-50%", pack.DiscountText.text);

                // A guest's buy opens the auth window instead of placing an order.
                pack.BuyButton.onClick.Invoke();
                Assert.True(Game.Resolve<AuthWindow>().IsShowing());

                SignInWithGoogle();
                pack = page.WidgetsContainer.GetComponentsInChildren<PremiumItemWidget>().Single(w => w.Sku == "premium_pack");
                pack.BuyButton.onClick.Invoke();
                // The order number is the last word of the newest log line saying no payment page
                // is opened.
                string order = Log().Split('\n').Last(l => l.Contains("no payment page is opened for order")).Split(' ').Last().Trim();
                // Two status checks later the order is still unpaid; only the test's own call pays it.
                RunFrames(150);
                Assert.DoesNotContain("Purchase successful", Log());
                string price = null;
                // Keeps the price of a purchase analytics event; any other event leaves price as
                // it was.
                Game.Resolve<SignalBus>().Subscribe<PostServerAnalyticsSignal>(s => price = s.EventName == "purchase" ? s.Parameters["price"] : price);
                // Marks the parsed order paid on the store side, after which the game's next
                // status check logs success.
                XsollaStandIn.MarkOrderPaid(int.Parse(order));
                RunUntil(() => Log().Contains("Purchase successful"));
                // The purchase reports its price in the pair's rate, and the bought pack can't be bought again.
                Assert.Equal("4.99", price);
                // Checked on the widget found after sign-in.
                Assert.False(pack.BuyButton.interactable);
                // Logging out deletes the saved key, so later starts begin as guests.
                Game.Resolve<LogoutButton>().Logout();
                RunUntil(() => Game.Resolve<LoginButton>().IsShowing());
            }
        }

        [Fact]
        public void TheBannersShowAndTheirClicksOpenTheirAddresses()
        {
            using (var server = new StandInServer(Port))
            {
                server.Start();
                StartAndSpectate();
                var bottom = Game.Resolve<BottomGameBanner>();
                var video = Game.Resolve<UIFeaturedYoutuberWindow>();
                var text = Game.Resolve<MOTDBanner>();
                // Both banners have faded in once their canvas groups reach full alpha.
                RunUntil(() => Field<CanvasGroup>(bottom, "_canvasGroup").alpha == 1 && Field<CanvasGroup>(video, "_canvasGroup").alpha == 1);
                Assert.Equal("Welcome to the local server!", Field<TextMeshProUGUI>(text, "_text").text);

                // Each click writes an Application.OpenURL line; the log keeps them in click
                // order, which the indices below rely on.
                bottom.OnClick();
                text.OnClick();
                video.OnClick();
                var canvas = Game.Resolve<UIGameCanvas>();
                canvas.GetComponentInChildren<UIMoreGamesButton>().OnClick();
                // The menu's link buttons beside it, each with its analytics event.
                var events = new List<string>();
                // Subscribed only after the first four clicks, so the list holds just the link
                // buttons' events.
                Game.Resolve<SignalBus>().Subscribe<SimpleAnalyticsSignal>(s => events.Add(s.Action));
                // Includes inactive children; Single fails unless the canvas holds exactly one
                // such button.
                T Placed<T>() => canvas.GetComponentsInChildren<T>(true).Single();
                Placed<UIDiscordButton>().OnClick();
                Placed<UIPrivacyButton>().OnClick();
                Placed<UIChangelogButton>().OnClick();
                Placed<UIMailtoButton>().OnClick();
                Placed<UILinkButton>().OnClick();
                // Every opened address in order, each the text after the first colon-space of its
                // line.
                string[] opened = Log().Split('\n').Where(l => l.Contains("Application.OpenURL: ")).Select(l => l.Split(": ")[1].Trim()).ToArray();
                Assert.Equal("http://bottom-banner.example/", opened[0]);
                Assert.Equal("http://text-banner.example/", opened[1]);
                Assert.StartsWith("http://video.example/watch?v=", opened[2]);
                Assert.Equal("http://more-games.example/", opened[3]);
                Assert.Equal(new[] { "https://discord.gg/invite-code", "http://studio.example/privacy.txt", "http://studio.example/changelog.txt",
                    "mailto:contact@studio.example", "http://studio.example/" }, opened.Skip(4));
                Assert.Equal(new[] { "discord", "privacy", "changelog", "mailto", "link:studio" }, events);
            }
        }

        [Fact]
        public void TheSettingsWindowsControlsApplyAndAreKeptAfterARestart()
        {
            // A PlayerPrefs file of its own, so that the other tests keep the default settings.
            string shared = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
            // Named by Port and deleted first, so this run starts with no saved settings; the old
            // variable value in shared is put back in finally.
            string own = Path.Combine(Path.GetTempPath(), $"settings-{Port}.json");
            File.Delete(own);
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", own);
            try
            {
                using (var server = new StandInServer(Port))
                {
                    server.Start();
                    StartAndSpectate();
                    var settings = Game.Resolve<UIIngameSettingsWindow>();
                    Assert.Equal(new[] { "Low", "Normal", "High" }, settings.QualityLevel.options.Select(o => o.text));
                    settings.CameraShakeToggle.isOn = false;
                    settings.QualityLevel.value = 2;
                    // 1.5 is above the slider's range and is clamped to 1; at full volume the
                    // mixer's sound level reads 0 dB.
                    settings.VolumeSlider.value = 1.5f;
                    Assert.Equal(1f, settings.VolumeSlider.value);
                    Assert.Equal(0f, SoundVolume());
                    // Releasing the slider plays the test clip.
                    settings.VolumeSlider.GetComponent<VolumeSliderListener>().OnPointerUp(new PointerEventData(EventSystem.current));
                    Assert.Contains(UnityEngine.Object.FindObjectsOfType<PlayableAudio>(), a => a.GetClip() == settings.TestClip && a.IsPlaying());

                    // After the restart the new window must read back the unchecked toggle,
                    // quality 2 and volume 1.
                    _player.Dispose();
                    PlayerLoopDriver.Reset();
                    StartAndSpectate();
                    settings = Game.Resolve<UIIngameSettingsWindow>();
                    Assert.False(settings.CameraShakeToggle.isOn);
                    Assert.Equal(2, settings.QualityLevel.value);
                    Assert.Equal(1f, settings.VolumeSlider.value);
                    Assert.Equal(0f, SoundVolume());
                }
            }
            finally
            {
                // Runs even on failure: the player is torn down and the loop reset before the
                // variable is restored and the file removed.
                _player?.Dispose();
                _player = null;
                PlayerLoopDriver.Reset();
                Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", shared);
                File.Delete(own);
            }
        }

        // The sound mixer's volume in decibels.
        private float SoundVolume()
        {
            // Reads the soundVolume parameter of the mixer behind the AudioManager's private sound
            // group; GetFloat's bool result is not checked.
            Field<AudioMixerGroup>(_player.Context.Container.Resolve<AudioManager>(), "_soundMixer").audioMixer.GetFloat("soundVolume", out float volume);
            return volume;
        }

        [Fact]
        public void ThePingTheServerItsStateTheVersionAndTheIntegrityAnswerShow()
        {
            using (var server = new StandInServer(Port))
            {
                server.Start();
                StartAndSpectate();
                // The project context container, from which the ping and state displays are
                // resolved.
                var project = _player.Context.Container;
                var ping = project.Resolve<UIPingDisplay>().GetComponent<TextMeshProUGUI>();
                // Empty until the first ping result, then digits followed by ms.
                RunUntil(() => ping.text != "");
                Assert.Matches("^[0-9]+ ms$", ping.text);
                Assert.Equal("local-1", Game.Resolve<UIServerDisplay>().GetComponent<TextMeshProUGUI>().text);
                Assert.Equal("Alpha 1.0.0", Game.Resolve<UIVersionText>().GetComponentInChildren<TextMeshProUGUI>().text);

                var state = project.Resolve<UIServerStatusDisplay>();
                var stateText = state.GetComponent<TextMeshProUGUI>();
                // No state text at first; a state command with text shows it and activates the
                // display, a bare one hides it and empties the text.
                Assert.Equal("", stateText.text);
                server.Command("state Restart in five minutes");
                RunUntil(() => stateText.text == "Restart in five minutes");
                Assert.True(state.gameObject.activeSelf);
                server.Command("state");
                RunUntil(() => !state.gameObject.activeSelf);
                Assert.Equal("", stateText.text);

                server.Command("integrity abc");
                // The server logs what client 1 answered to the challenge abc, which must equal
                // the response computed here with the same plugin.
                RunUntil(() => Log().Contains("client 1: IntegrityCheckResponse abc = " + Crypto.NortenoCryptoPlugin.GenerateResponse("abc")));
            }
        }

        [Fact]
        public void ABannerClickPostsItsAnalyticsEventToTheServer()
        {
            using (var server = new StandInServer(Port))
            {
                server.Start();
                StartAndSpectate();
                Game.Resolve<BottomGameBanner>().OnClick();
                // The click's analytics event reaches the server as a PostAnalyticsEvent named
                // click_bottom_banner.
                RunUntil(() => Log().Contains("client 1: PostAnalyticsEvent click_bottom_banner"));
            }
        }
    }
}
