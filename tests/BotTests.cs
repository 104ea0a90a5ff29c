/*
 * Drives the game end to end against a StandInServer. The first test runs the game in bot mode and
 * plays the other side of a race by hand through the Peer bob. Bob sends RPCs, property changes
 * and a car in the order the bot waits on, then reads his queued messages to check that the bot
 * finished, left and rejoined. The second test presses through the menus with host.Run and samples
 * live objects over game time to see that animations move.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BotTests
{
    private const string TABS = "UIManager/BottomBarUI/MainBackgroundButton/Tabs/";

    // Started with --bot, the game takes a name from its names file, joins Bob's race, readies, drives it to the
    // results on autopilot, leaves and joins again.
    [Fact]
    public void BotRacesBobsRaceThenLeavesAndGoesAgain()
    {
        StandInServer server = new StandInServer();
        server.Start("127.0.0.1:0", "127.0.0.1:0", Path.Combine(Path.GetTempPath(), "bottests-submissions"));
        // This must be set before TestGame.Start so the game starts in bot mode; the finally block
        // clears it so later tests get a normal game.
        Scenes.WithBot = true;
        try
        {
            HostSession host = TestGame.Start(null, server.GameEndPoint.ToString());
            // Waits on game time and then asserts, so a condition still false at the timeout fails
            // the test here instead of letting it run on.
            void Until(Func<bool> done, float seconds = 60)
            {
                Peer.Until(host, done, seconds);
                Assert.True(done());
            }
            // Every name but the first is another player's: the bot tries names until one is free.
            string[] names = Resources.Load<TextAsset>("BotNames").text.Split('\n');
            // The store file named by GAME_SERVICES_STORE gets an account for each of these names
            // before bob creates the room.
            string store = Environment.GetEnvironmentVariable("GAME_SERVICES_STORE");
            JsonObject data = JsonNode.Parse(File.ReadAllText(store)).AsObject();
            foreach (string taken in names.Skip(1))
            {
                data["Accounts"][taken] = new JsonObject { ["DisplayName"] = taken };
            }
            File.WriteAllText(store, data.ToJsonString());
            using Peer bob = new Peer(server.GameEndPoint);
            bob.Create(host, 7, "", "", 0);
            // Bob's first enter message is the bot joining; its actor number is reused in the RPC
            // arguments and to match the sender of later messages.
            JsonNode bot = bob.Next(host, "enter")["player"];
            Assert.Equal(names[0], (string)bot["nick"]);
            Until(() => Equals(PhotonNetwork.player.CustomProperties["RC"], true));

            // StartRaceRPC is built by hand and lists both the bot's actor and bob's actor in its
            // arguments.
            bob.Send("{\"op\":\"rpc\",\"view\":1,\"method\":\"StartRaceRPC\",\"args\":{\"O\":[{\"I\":[" + bot["actor"] + "," + bob.Actor + "]}]}}");
            bob.Props("\"D\":0,\"GP\":1,\"LR\":2");
            // Each property change from bob is followed by a wait for the bot's own LR to reach
            // the next loading state: Activated here, and Spawned after the car is sent.
            Until(() => Convert.ToInt32(PhotonNetwork.player.CustomProperties["LR"]) == (int)LoadingScreenUI.MultiplayerLoadingState.Activated);
            bob.Rpc("SpawnCarRPC");
            // Bob's car gets view id actor × 1000 + 1, so actor 2 instantiates view 2001.
            bob.Send("{\"op\":\"inst\",\"buf\":true,\"prefab\":\"WingedCar\",\"view\":" + (bob.Actor * 1000 + 1) + ",\"pos\":[0,0,0],\"rot\":[0,0,0,1]}");
            bob.Props("\"LR\":4");
            Until(() => Convert.ToInt32(PhotonNetwork.player.CustomProperties["LR"]) == (int)LoadingScreenUI.MultiplayerLoadingState.Spawned);
            bob.Rpc("IRDSStartRaceRPC");

            // Allows up to 300 s of game time for the bot to drive the whole race on autopilot and
            // leave the room.
            Until(() => !PhotonNetwork.inRoom, 300);
            Assert.Equal(0.89f, ApplicationManager.Instance.IRDSLoader.driverSettings[0].pace);
            // bob.Next reads messages in order, so the end-of-game RPC, the leave and the new
            // enter must arrive in that sequence.
            Assert.Equal((int)bot["actor"], (int)bob.Next(host, "rpc", "EndOfGameMessageRPC")["sender"]);
            Assert.Equal((int)bot["actor"], (int)bob.Next(host, "leave")["actor"]);
            Assert.Contains((string)bob.Next(host, "enter")["player"]["nick"], names);
        }
        finally
        {
            Scenes.WithBot = false;
            server.Stop();
        }
    }

    // The scenes' components: the start button's glow goes round its corners, a volume slider shows its percentage, a
    // leaderboard car tab opens, the career glow pulses, the please-wait spinner turns, the managers outlive a race.
    [Fact]
    public void SceneComponentsAnimate()
    {
        HostSession host = TestGame.Start();
        RectTransform glow = (RectTransform)EngineHost.Find("UIManager/ScrollableMainMenu/MainBackgroundButton/HotLapsUI/StartRaceButton/GlowImage").transform;
        HashSet<Vector2> seen = new HashSet<Vector2>();
        // Over these fifty frames the glow must pass through all four corners of the 100 × 100
        // square, since Superset requires every corner to be among the positions seen.
        for (int i = 0; i < 50; i++)
        {
            host.Wait(HostSession.FRAME_TIME);
            seen.Add(glow.anchoredPosition);
        }
        Assert.Superset(new HashSet<Vector2> { new Vector2(0, 100), new Vector2(100, 100), new Vector2(100, 0), new Vector2(0, 0) }, seen);

        host.Run("press UIManager/TopBarUI/MainBackgroundButton/AppSettingsButton");
        host.Run("slide UIManager/AppSettingsUI/MainBackgroundButton/MusicVolumeSlider 42.4");
        Assert.Contains("MusicVolumeSlider/TextAreaToPlace  text \"42%\"", host.Run("screen"));
        host.Run("press UIManager/AppSettingsUI/MainBackgroundButton/ApplyButton");

        host.Run("press UIManager/ScrollableMainMenu/MainBackgroundButton/HomeScreenUI/LeaderboardsButton");
        const string CARS = "UIManager/LeaderboardsUI/MainBackgroundButton/TrackSelectionGameObject/CarToggleGroup/";
        host.Run("press " + CARS + "MidgetCarToggle");
        Assert.True(EngineHost.Find(CARS + "MidgetCarToggle").GetComponent<Animator>().GetBool("IsOpen"));
        Assert.False(EngineHost.Find(CARS + "WingedCarToggle").GetComponent<Animator>().GetBool("IsOpen"));
        host.Run("press UIManager/LeaderboardsUI/MainBackgroundButton/CloseButtonMainScreen");

        host.Run("press " + TABS + "CareerScreenToggle");
        // After a one-second wait the alpha is sampled twice, 0.05 s apart; it must change and
        // stay between 0.4 and 0.6.
        host.Wait(1);
        Image pulse = EngineHost.Find("UIManager/ScrollableMainMenu/MainBackgroundButton/CareerUI/MapParentGameObject/CushinPushinMapElement/GlowImage").GetComponent<Image>();
        float alpha = pulse.color.a;
        host.Wait(0.05f);
        Assert.NotEqual(alpha, pulse.color.a);
        Assert.InRange(pulse.color.a, 0.4f, 0.6f);

        host.Run("press " + TABS + "MultiPlayerCreateRaceToggle");
        host.Run("press UIManager/ScrollableMainMenu/MainBackgroundButton/MultiplayerUI/MultiPlayerCreateRaceUI/MainBackgroundButton/CreateRoomButton");
        Transform spinner = EngineHost.Find("UIManager/MultiPlayerPleaseWaitUI/MainBackgroundButton/SpinnerImage").transform;
        float angle = spinner.localEulerAngles.z;
        host.Wait(1);
        // One second of game time turns the spinner 15 degrees, compared to two decimal places.
        Assert.Equal(angle + 15, spinner.localEulerAngles.z, 2);

        host.Run("press " + TABS + "SinglePlayerToggle");
        host.Run("press UIManager/ScrollableMainMenu/MainBackgroundButton/HotLapsUI/StartRaceButton");
        host.Wait(10);
        Assert.Equal(UIManager.UIScreen.InGame, UIManager.Instance.CurrentUIScreen);
        // These are found after the race scene has loaded, so they are kept across the scene
        // change.
        Assert.NotNull(EngineHost.Find("EventSystem"));
        Assert.NotNull(EngineHost.Find("Managers/PhotonManager"));
    }
}
