/*
 * Plays chat, teams, map markers, leaderboards and death against a StandInServer, with the game's
 * Player on one side and RemotePlayer clients on the other, which send protocol messages directly
 * and record each message they receive. Start brings up the server and Player; Spawn adds remote
 * players, CreateTeam and Admit build a team through the team window and join-request window, and
 * Chat and MapClick play the touch keyboard and map taps. Remote players are gathered in _others
 * and closed in Dispose, which also clears the static GraphicRaycaster.PointerTargets list that a
 * test fills so a drag reaches the joystick.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Game.Managers.EntityManager;
using Game.Managers.EntityManager.Entities;
using Game.Managers.EntityManager.Entities.Components;
using Game.Managers.GameManager;
using Game.Managers.InputManager.VirtualJoystick;
using Game.Managers.ScreenTrackManager;
using Game.Managers.TeamManager;
using Game.Systems.LocalizationSystem;
using Game.UI.GameCanvas;
using Game.UI.Health;
using Game.UI.TeamChat;
using Game.UI.UIChatMessage;
using Game.UI.Windows.DeadWindow;
using Game.UI.Windows.GlobalLeaderboardWindow;
using Game.UI.Windows.GlobalStatisticsWindow;
using Game.UI.Windows.LeaderboardWindow;
using Game.UI.Windows.MapWindow;
using Game.UI.Windows.Minimap;
using Game.UI.Windows.RespawnWindowStandalone;
using Game.UI.Windows.TeamWindow;
using Game.UI.Windows.UIChatInput;
using Server;
using ServerDefinitions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SocialTests : GameTest
    {
        /// <summary>
        /// Every RemotePlayer made by Spawn, so Dispose closes them even when a test fails halfway.
        /// </summary>
        private readonly List<RemotePlayer> _others = new List<RemotePlayer>();

        /// <summary>
        /// Localized strings, so assertions match whatever text the game shows for a key.
        /// </summary>
        private LocalizationSystem Texts => _player.Context.Container.Resolve<LocalizationSystem>();

        public override void Dispose()
        {
            _others.ForEach(other => other.Dispose());
            // PointerTargets is static; without clearing it, the joystick added by the map test
            // would keep taking pointers in later tests.
            GraphicRaycaster.PointerTargets.Clear();
            // Base teardown only after the remote clients and pointer targets are gone.
            base.Dispose();
        }

        [Fact]
        public void TheChatButtonShowsBubblesOverTheSendersAndTeamChatInTheTeamList()
        {
            using (var server = Start())
            {
                Login("Alice");
                RemotePlayer bob = Spawn("Bob");
                CreateTeam("Wolves");
                Admit(bob, "Bob");
                // The player's own entity id, which the server stamps on her chat messages and
                // which keys her bubble.
                ulong alice = Game.Resolve<EntityManager>().Id;

                // Blank text sends nothing.
                Chat("   ");
                // Thirty frames without a ChatMessage reaching Bob show that nothing was sent.
                RunFrames(30);
                Assert.Null(bob.Last<ChatMessage>());

                Chat("Hello there");
                RunUntil(() => bob.Last<ChatMessage>() != null);
                Assert.Equal(alice, bob.Last<ChatMessage>().Id);
                // Bob sends straight to the server; his trailing space is gone in the bubble.
                bob.Send(MessageType.ChatMessageInput, new ChatMessageInput { Message = "Hi Alice " });
                // Bubbles keyed by sender entity id, one for each of the two speakers.
                var bubbles = Field<Dictionary<ulong, UIChatMessage>>(Game.Resolve<UIChatMessageManager>(), "_currentMessages");
                RunUntil(() => bubbles.Count == 2);
                Assert.Equal("Hello there", Field<TextMeshProUGUI>(bubbles[alice], "_text").text);
                // Bob's entity id is the one in his AssignId.
                Assert.Equal("Hi Alice", Field<TextMeshProUGUI>(bubbles[bob.Last<AssignId>().Id], "_text").text);

                // The /team prefix makes it team chat, which Bob receives as a TeamChatMessage.
                Chat("/team meet at the tree");
                RunUntil(() => bob.Last<TeamChatMessage>() != null);
                bob.Send(MessageType.TeamChatMessageInput, new TeamChatMessageInput { Message = "on my way" });
                var rows = Field<List<UITeamChatItem>>(Game.Resolve<UITeamChatManager>(), "_currentItems");
                RunUntil(() => rows.Count == 2);
                // Newest first, each row the sender's name and the text without the prefix.
                Assert.Equal(new[] { "Bob: on my way", "Alice: meet at the tree" }, rows.Select(row => Field<TextMeshProUGUI>(row, "_text").text));
            }
        }

        [Fact]
        public void TheTeamWindowCreatesJoinsAnswersRequestsKicksAndLeaves()
        {
            using (var server = Start())
            {
                RemotePlayer bob = Spawn("Bob");
                // Bob's team Bears exists before the player logs in, so the list has one team to
                // show.
                bob.Send(MessageType.PlayerCreateTeam, new PlayerCreateTeam { Name = "Bears" });
                RemotePlayer carol = Spawn("Carol");
                RemotePlayer dave = Spawn("Dave");
                Login("Alice");
                var teams = Game.Resolve<TeamManager>();
                var window = Game.Resolve<TeamWindow>();

                // A blank name creates nothing.
                Game.Resolve<TeamWindowButton>().GetComponent<Button>().onClick.Invoke();
                // Waits for Bears in the list before trying a name of only spaces.
                RunUntil(() => Names<UITeamListItem>(Game.Resolve<UITeamList>(), "_teamName").Length == 1);
                CreateTeam("  ");
                RunFrames(30);
                Assert.False(teams.IsInTeam());
                CreateTeam("Wolves");
                // The creator is the team's admin.
                Assert.True(teams.IsAdmin());
                var entities = Game.Resolve<EntityManager>();
                // Each player's label shows the team name in brackets, Bob's from his own team.
                RunUntil(() => TeamLabel(entities.PlayerEntity) == "[Wolves]" && TeamLabel(entities.GetById(bob.Last<AssignId>().Id)) == "[Bears]");
                Assert.Equal(new[] { "Bears", "Wolves" }, Names<UITeamListItem>(Game.Resolve<UITeamList>(), "_teamName"));
                Assert.True(Game.Resolve<UIMemberList>().gameObject.activeSelf);

                Admit(carol, "Carol");
                // Dave asks to join; declining answers him with NotifyJoinRequestRemoved and no
                // SetTeamId.
                dave.Send(MessageType.PlayerJoinTeam, new PlayerJoinTeam { TeamId = teams.GetTeamId() });
                var requests = OnCanvas<UIJoinRequestManager>();
                RunUntil(() => requests.IsShowing());
                Field<Button>(requests, "_declineButton").onClick.Invoke();
                RunUntil(() => dave.Last<NotifyJoinRequestRemoved>() != null);
                Assert.Null(dave.Last<SetTeamId>());
                Admit(dave, "Dave");
                // Members after the two admissions: the player, Carol, Dave.
                Assert.Equal(new[] { "Alice", "Carol", "Dave" }, Names<UIMemberListItem>(Game.Resolve<UIMemberList>(), "_memberName"));

                UIMemberListItem daveRow = window.GetComponentsInChildren<UIMemberListItem>().Single(row => Field<TextMeshProUGUI>(row, "_memberName").text == "Dave");
                // The kick button on Dave's row drops him from the list and sends him a SetTeamId
                // with no team.
                Field<Button>(daveRow, "_kickButton").onClick.Invoke();
                RunUntil(() => Names<UIMemberListItem>(Game.Resolve<UIMemberList>(), "_memberName").SequenceEqual(new[] { "Alice", "Carol" }));
                RunUntil(() => dave.Last<SetTeamId>().TeamId == null);

                // Leaving hands admin on.
                Field<Button>(Game.Resolve<UIMemberList>(), "_leaveButton").onClick.Invoke();
                RunUntil(() => !teams.IsInTeam() && Game.Resolve<UITeamList>().gameObject.activeSelf);
                // Carol, the one member left, receives a SetTeamId marking her admin.
                RunUntil(() => carol.Last<SetTeamId>().IsAdmin);

                UITeamListItem bears = window.GetComponentsInChildren<UITeamListItem>().Single(row => Field<TextMeshProUGUI>(row, "_teamName").text == "Bears");
                Field<Button>(bears, "_joinButton").onClick.Invoke();
                // The join button turns non-interactable once the request is sent; the request
                // reaches Bob, who approves it by its id.
                RunUntil(() => !Field<Button>(bears, "_joinButton").interactable);
                RunUntil(() => bob.Last<NotifyJoinRequestCreated>() != null);
                bob.Send(MessageType.PlayerApproveRequest, new PlayerApproveRequest { RequestId = bob.Last<NotifyJoinRequestCreated>().Id });
                // Bob is listed first and keeps admin, so the player is not admin.
                RunUntil(() => Names<UIMemberListItem>(Game.Resolve<UIMemberList>(), "_memberName").SequenceEqual(new[] { "Bob", "Alice" }));
                Assert.False(teams.IsAdmin());
            }
        }

        [Fact]
        public void AnAdminsMapClicksPlaceAndRemoveMarkersOnMapAndMinimapAndARowsToggleTracksAMate()
        {
            using (var server = Start())
            {
                Login("Alice");
                RemotePlayer bob = Spawn("Bob");
                CreateTeam("Scouts");
                Admit(bob, "Bob");

                // The minimap view centres on the player.
                var minimap = Game.Resolve<UIMinimap>();
                // At the spawn point the minimap view's rect starts at 0.25, 0.25.
                RunUntil(() => Field<Rect>(minimap, "_latestMinimapRect").position == new Vector2(0.25f, 0.25f));

                Game.Resolve<MapWindowButton>().GetComponent<Button>().onClick.Invoke();
                var map = Game.Resolve<MapWindow>();
                var prompt = Game.Resolve<UIGenericInputWindow>();
                var marks = Field<MapWindowNavigationPoint[]>(map, "_navigationPoints");
                var minimapMarks = Field<MapWindowNavigationPoint[]>(minimap, "_navigationPoints");
                // Texts of the active markers, in slot order.
                string[] Shown(MapWindowNavigationPoint[] points) => points.Where(mark => mark.gameObject.activeSelf).Select(mark => mark.Text.text).ToArray();
                Assert.True(map.IsShowing());
                // A click on empty map opens the create-mark prompt; the typed name and OK place a
                // marker.
                MapClick(map, new Vector3(-25, 10));
                Assert.Equal(Texts._("ui.map.createmark.header"), Field<TextMeshProUGUI>(prompt, "_headerText").text);
                TouchScreenKeyboard.Last.text = "Camp";
                prompt.OnOkButton();
                RunUntil(() => marks[0].gameObject.activeSelf);

                // Cancel on the prompt places nothing.
                MapClick(map, new Vector3(20, -10));
                // Cancel after the same kind of click leaves slot 1 empty.
                prompt.OnCancelClick();
                RunFrames(30);
                Assert.False(marks[1].gameObject.activeSelf);
                MapClick(map, new Vector3(20, -10));
                TouchScreenKeyboard.Last.text = "Cave";
                prompt.OnOkButton();
                // Waits on the minimap's slot, so both views have the new marker.
                RunUntil(() => minimapMarks[1].gameObject.activeSelf);
                Assert.Equal(new[] { "Camp", "Cave" }, Shown(marks));
                Assert.Equal(new[] { "Camp", "Cave" }, Shown(minimapMarks));
                // The click at -25, 10 lands at -25, 9.375 on the map and at twice that, -50,
                // 18.75, on the minimap.
                Assert.Equal(new Vector2(-25, 9.375f), marks[0].RectTransform.anchoredPosition);
                Assert.Equal(new Vector2(-50, 18.75f), minimapMarks[0].RectTransform.anchoredPosition);

                // A click near a marker removes it.
                MapClick(map, new Vector3(-24, 11));
                // Camp in slot 0 is removed, Cave moves to slot 0 and slot 1 hides in both views;
                // no prompt opens.
                RunUntil(() => !marks[1].gameObject.activeSelf && !minimapMarks[1].gameObject.activeSelf);
                Assert.Equal(new[] { "Cave" }, Shown(marks));
                Assert.False(prompt.IsShowing());

                // The minimap view follows the player.
                GraphicRaycaster.PointerTargets.Add(Game.Resolve<JoysticksDisplay>().gameObject);
                // The joystick display is made a pointer target so the drag reaches it; a leftward
                // drag of 100 pixels moves the player until the view's x falls below 0.2 from
                // 0.25.
                Drag(1, new Vector2(300, 500), new Vector2(200, 500), () => Field<Rect>(minimap, "_latestMinimapRect").x < 0.2f);

                Game.Resolve<TeamWindowButton>().GetComponent<Button>().onClick.Invoke();
                UIMemberListItem bobRow = Game.Resolve<TeamWindow>().GetComponentsInChildren<UIMemberListItem>().Single(row => Field<TextMeshProUGUI>(row, "_memberName").text == "Bob");
                // With tracking on for Bob's row, Bob walks off and one arrow carrying his name
                // appears.
                Field<Toggle>(bobRow, "_trackToggle").isOn = true;
                bob.Send(MessageType.InputMsg, new InputMsg { Move = new Vector2Msg { Y = 1 } });
                var arrows = Field<List<TrackArrow>>(Game.Resolve<ScreenTrackManager>(), "_arrows");
                RunUntil(() => arrows.Count == 1 && arrows[0].gameObject.activeSelf);
                Assert.Equal("Bob", arrows[0].GetComponentInChildren<TextMeshProUGUI>().text);
            }
        }

        [Fact]
        public void TheLeaderboardsAndGlobalStatisticsShowTheServersScoresAndCounts()
        {
            using (var server = Start())
            {
                RemotePlayer ann = Spawn("Ann");
                RemotePlayer ben = Spawn("Ben");
                Spawn("Cid");
                // Ann crafts two snowballs, and kills Ben, who comes back.
                ann.Send(MessageType.InputCraftRequest, new InputCraftRequest { ItemType = (uint)ItemType.Snowball, Count = 2 });
                // Each round sends an input with the primary action and then an empty one, a press
                // and release; five rounds are the hits that kill here.
                for (int hit = 0; hit < 5; hit++)
                {
                    ann.Send(MessageType.InputMsg, new InputMsg { PrimaryAction = true });
                    ann.Send(MessageType.InputMsg, new InputMsg());
                }
                // Waits for the game scene before looking on its canvas.
                RunUntil(() => _player.SceneContexts.ContainsKey("game"));
                var global = OnCanvas<UIGlobalLeaderboardWindow>();
                RunUntil(() => global.IsShowing());
                // Sorted before comparing, as only the set of names is checked.
                Assert.Equal(new[] { "Ann", "Ben", "Cid" }, Names<UILeaderboardListItem>(global, "_nickname").OrderBy(name => name));

                RunUntil(() => ben.Last<PlayerDespawn>() != null);
                ben.Send(MessageType.Spawn, new Spawn { Nickname = "Ben" });
                // A second AssignId means Ben spawned again.
                RunUntil(() => ben.Received.Count(message => message.Content is AssignId) == 2);
                var statistics = OnCanvas<UIGlobalStatisticsWindow>();
                TextMeshProUGUI[] texts = statistics.TextContainer.GetComponentsInChildren<TextMeshProUGUI>(true);
                RunUntil(() => texts[0].gameObject.activeSelf);
                // Clicks the index-th button of the statistics window and returns its active
                // texts, each a sprite tag and a count.
                string[] Tab(int index)
                {
                    statistics.GetComponentsInChildren<Button>()[index].onClick.Invoke();
                    return texts.Where(text => text.gameObject.activeSelf).Select(text => text.text).ToArray();
                }
                Assert.Equal(new[] { "<sprite name=\"entity_player\"> x 1" }, Tab(0));
                Assert.Empty(Tab(1));
                Assert.Equal(new[] { "<sprite name=\"item_snowball\"> x 2" }, Tab(2));
                Assert.Equal(new[] { "<sprite name=\"entity_player\"> x 1" }, Tab(4));

                Login("Me");
                var board = OnCanvas<UILeaderboardWindow>();
                RunUntil(() => Names<UILeaderboardListItem>(board, "_nickname").Length == 4);
                // Ann first, Ben after Cid, and the player, who logged in last, fourth.
                Assert.Equal(new[] { "Ann", "Cid", "Ben", "Me" }, Names<UILeaderboardListItem>(board, "_nickname"));
                UILeaderboardListItem own = board.GetComponentsInChildren<UILeaderboardListItem>().Last();
                // The player's own row is last, numbered 4. and with its name green.
                Assert.Equal("4.", Field<TextMeshProUGUI>(own, "_num").text);
                Assert.Equal(Color.green, Field<TextMeshProUGUI>(own, "_nickname").color);
            }
        }

        [Fact]
        public void AnotherPlayersBlowsKillThePlayerWhoLeavesItsTeamWaitsAndRespawns()
        {
            using (var server = Start())
            {
                Login("Alice");
                RemotePlayer bob = Spawn("Bob");
                CreateTeam("Wolves");
                Admit(bob, "Bob");
                var entities = Game.Resolve<EntityManager>();
                var alice = (BaseEntity)entities.PlayerEntity;
                ulong aliceId = alice.GetId();
                // The health bar of the player's health component.
                UIHealth bar = Field<UIHealth>(alice.GetComponentManager().Resolve<HealthComponent>(), "_uiHealth");

                bob.Send(MessageType.InputMsg, new InputMsg { PrimaryAction = true });
                bob.Send(MessageType.InputMsg, new InputMsg());
                // The first hit lowers the bar below full; four more end in GameOver.
                RunUntil(() => Field<Image>(bar, "_fill").fillAmount < 1f);
                for (int hit = 0; hit < 4; hit++)
                {
                    bob.Send(MessageType.InputMsg, new InputMsg { PrimaryAction = true });
                    bob.Send(MessageType.InputMsg, new InputMsg());
                }
                var gameManager = _player.Context.Container.Resolve<GameManager>();
                RunUntil(() => gameManager.GetCurrentState() == GameState.GameOver);
                Assert.True(Game.Resolve<UIDeadWindow>().IsShowing());
                // The dead player leaves the team: Bob is told her id and becomes admin, and the
                // game's TeamManager drops the team.
                RunUntil(() => bob.Last<NotifyMemberLeave>()?.MemberId == aliceId && bob.Last<SetTeamId>().IsAdmin);
                RunUntil(() => !Game.Resolve<TeamManager>().IsInTeam());

                var respawn = Game.Resolve<UIRespawnWindow>();
                RunUntil(() => respawn.IsShowing());
                // The respawn window counts down from 5 with its button disabled.
                Assert.Equal(Texts._("ui.continue.progress", "5"), respawn.ButtonText.text);
                Assert.False(respawn.FinishButton.interactable);
                // The settings' two featured videos show their thumbnails beside the countdown.
                RunUntil(() => respawn.YoutubeBanners.All(banner => banner.gameObject.activeSelf && banner.GetComponent<RawImage>().enabled));
                // Two banners, both shown with their images enabled while the countdown runs.
                Assert.Equal(2, respawn.YoutubeBanners.Length);
                RunUntil(() => respawn.FinishButton.interactable);
                // Then the button enables with the continue text; pressing it returns to
                // Spectating and hides the dead window.
                Assert.Equal(Texts._("ui.continue", false), respawn.ButtonText.text);
                respawn.FinishButton.onClick.Invoke();
                RunUntil(() => gameManager.GetCurrentState() == GameState.Spectating);
                Assert.False(Game.Resolve<UIDeadWindow>().IsShowing());
                Login("Alice");
                // A new login gets a new entity id.
                RunUntil(() => entities.PlayerEntity != null && entities.PlayerEntity.GetId() != aliceId);
            }
        }

        [Fact]
        public void APlayerKilledJustBeforeTheServerGoesAwayPlaysOnOnceItIsBack()
        {
            // Declared outside the using so they outlive the first server.
            GameManager gameManager;
            Zenject.SceneContext lost;
            using (var server = Start())
            {
                Login("Alice");
                RemotePlayer bob = Spawn("Bob");
                for (int hit = 0; hit < 5; hit++)
                {
                    bob.Send(MessageType.InputMsg, new InputMsg { PrimaryAction = true });
                    bob.Send(MessageType.InputMsg, new InputMsg());
                }
                gameManager = _player.Context.Container.Resolve<GameManager>();
                RunUntil(() => gameManager.GetCurrentState() == GameState.GameOver);
                // The game scene at the time of death, to tell the next one apart.
                lost = _player.SceneContexts["game"];
            }
            // Leaving the using disposed the server, and the game reaches Disconnected.
            RunUntil(() => gameManager.GetCurrentState() == GameState.Disconnected);
            // A new server on the same Port; the game connects again by itself and loads a new
            // game scene.
            using (var server = new StandInServer(Port))
            {
                server.Start();
                RunUntil(() => _player.SceneContexts["game"] != lost);
                Login("Alice");
                // Longer than the death's countdown and wait: the game stays in play.
                RunFrames(20 * 60);
                // 1200 frames later the game is still in Gameplay: the death before the outage
                // does not end the new play.
                Assert.Equal(GameState.Gameplay, gameManager.GetCurrentState());
            }
        }

        /// <summary>
        /// Server first, then the Player, whose start connects to it; nothing here waits for
        /// Spectating.
        /// </summary>
        private StandInServer Start()
        {
            var server = new StandInServer(Port);
            server.Start();
            _player = Player.Player.Setup();
            return server;
        }

        // Another player, who spawns at the same spot as the player.
        private RemotePlayer Spawn(string nickname)
        {
            var other = new RemotePlayer(Port);
            _others.Add(other);
            other.Send(MessageType.Spawn, new Spawn { Nickname = nickname });
            // SpinUntil blocks the test thread, running no game frames, and returns false after
            // 5000 ms, failing the assertion.
            Assert.True(SpinWait.SpinUntil(() => other.Last<AssignId>() != null, 5000));
            return other;
        }

        // Types a team name in the team window's list, the field focused meanwhile, and presses create.
        private void CreateTeam(string name)
        {
            // Opens the team window only when it isn't showing.
            var window = Game.Resolve<TeamWindow>();
            if (!window.IsShowing())
            {
                Game.Resolve<TeamWindowButton>().GetComponent<Button>().onClick.Invoke();
            }
            var list = Game.Resolve<UITeamList>();
            var input = Field<TMP_InputField>(list, "_inputField");
            input.isFocused = true;
            input.text = name;
            input.isFocused = false;
            Field<Button>(list, "_createButton").onClick.Invoke();
            // Only a name with non-blank characters is waited on; a blank one creates no team and
            // the wait would never end.
            if (name.Trim().Length > 0)
            {
                RunUntil(() => Game.Resolve<TeamManager>().IsInTeam());
            }
        }

        // Another player asks to join the player's team, and the player approves in the request window.
        private void Admit(RemotePlayer other, string nickname)
        {
            var teams = Game.Resolve<TeamManager>();
            other.Send(MessageType.PlayerJoinTeam, new PlayerJoinTeam { TeamId = teams.GetTeamId() });
            var requests = OnCanvas<UIJoinRequestManager>();
            // Waiting for this nickname in the request window keeps an earlier player's request
            // from being approved.
            RunUntil(() => requests.IsShowing() && Field<TextMeshProUGUI>(requests, "_nameText").text == nickname);
            Field<Button>(requests, "_approveButton").onClick.Invoke();
            // Done once the team lists the entity id from the other player's AssignId.
            RunUntil(() => teams.ContainsMember(other.Last<AssignId>().Id));
        }

        // The chat button opens the touch keyboard; the text is typed and the keyboard closed.
        private void Chat(string text)
        {
            Game.Resolve<UIChatInputButton>().GetComponent<Button>().onClick.Invoke();
            var window = Game.Resolve<UIChatInputWindow>();
            Assert.True(window.IsShowing() && TouchScreenKeyboard.visible);
            // Ten frames pass with the keyboard open before the text is set.
            RunFrames(10);
            TouchScreenKeyboard.Last.text = text;
            // Closing the keyboard ends the input, after which the window hides.
            TouchScreenKeyboard.visible = false;
            RunUntil(() => !window.IsShowing());
        }

        // A touch on the map at a screen point: the event system hands it to the window's pointer handler.
        private static void MapClick(MapWindow map, Vector3 position)
        {
            // The event is built without a position, so the click's place is the one set on
            // Input.mousePosition.
            Input.mousePosition = position;
            map.OnPointerDown(new PointerEventData(EventSystem.current));
        }

        // A window that the game canvas carries, as the user sees it there.
        private T OnCanvas<T>()
        {
            // Includes inactive objects; Single fails unless exactly one is found.
            return Game.Resolve<UIGameCanvas>().GetComponentsInChildren<T>(true).Single();
        }

        /// <summary>
        /// Reads the label text through the player's TeamComponent and its private label field; the
        /// cast requires a BaseEntity.
        /// </summary>
        private static string TeamLabel(IEntity player)
        {
            var label = Field<Game.UI.TeamLabel.UITeamLabel>(((BaseEntity)player).GetComponentManager().Resolve<TeamComponent>(), "_uiTeamLabel");
            return Field<TextMeshProUGUI>(label, "_text").text;
        }

        // The texts of the rows under a window or list that are showing.
        private static string[] Names<T>(Component list, string field) where T : Component
        {
            // Rows come in hierarchy order, which the sequence assertions depend on.
            return list.GetComponentsInChildren<T>().Select(row => Field<TextMeshProUGUI>(row, field).text).ToArray();
        }
    }
}
