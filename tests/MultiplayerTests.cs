using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Screens = UIManager.UIScreen;

/// <summary>Alice is the game under test; Bob (and Carl) are peers the test drives through the in-process server.</summary>
public sealed class MultiplayerTests : IDisposable
{
    private const string HOT_LAPS = "UIManager/ScrollableMainMenu/MainBackgroundButton/HotLapsUI/";
    private const string MP = "UIManager/ScrollableMainMenu/MainBackgroundButton/MultiplayerUI/";
    private const string TABS = MP + "MultiPlayerBottomBarUI/MainBackgroundButton/Tabs/";
    private const string LOBBY = MP + "MultiPlayerLobbyUI/MainBackgroundButton/";
    private const string ROW = LOBBY + "LobbyContentParent/LobbyElementHandler(Clone)/";
    private const string ROW2 = LOBBY + "LobbyContentParent/LobbyElementHandler(Clone)#2/";
    private const string CREATE = MP + "MultiPlayerCreateRaceUI/MainBackgroundButton/";
    private const string ROOM = "UIManager/MultiPlayerWaitingRoomUI/MainBackgroundButton/";
    private const string ROOM_ROW = ROOM + "ScrollViewContentParent/WaitingRoomElementHandler(Clone)/";
    private const string ROOM_ROW2 = ROOM + "ScrollViewContentParent/WaitingRoomElementHandler(Clone)#2/";
    private const string WARNING = "UIManager/GenericWarningUI/MainBackgroundButton/";
    private readonly StandInServer _server = new StandInServer();
    private readonly HostSession _host;

    public MultiplayerTests()
    {
        _server.Start("127.0.0.1:0", "127.0.0.1:0", Path.Combine(Path.GetTempPath(), "mptests-submissions"));
        _host = TestGame.Start(null, _server.GameEndPoint.ToString());
        PlayerPreferencesManager.Instance.Prefs.Settings.PlayerName = "Alice";
    }

    public void Dispose()
    {
        _server.Stop();
    }

    private static Screens Current { get { return UIManager.Instance.CurrentUIScreen; } }

    private string Screen() { return _host.Run("screen"); }

    private void Press(string path) { Assert.Equal("", _host.Run("press " + path)); }

    private void Until(Func<bool> done, float seconds = 60)
    {
        Peer.Until(_host, done, seconds);
        Assert.True(done());
    }

    /// <summary>Game time with the network running alongside.</summary>
    private void Wait(float seconds) { Peer.Until(_host, () => false, seconds); }

    private Peer NewPeer() { return new Peer(_server.GameEndPoint); }

    /// <summary>Alice on the multiplayer page (of the given host, else this one), in the lobby, its list shown (three refreshes).</summary>
    private void EnterLobby(HostSession host = null)
    {
        host ??= _host;
        Assert.Equal("", host.Run("press UIManager/BottomBarUI/MainBackgroundButton/Tabs/MultiPlayerCreateRaceToggle"));
        Peer.Until(host, () => Current == Screens.MultiPlayerLobby);
        Assert.Equal(Screens.MultiPlayerLobby, Current);
        Peer.Until(host, () => false, 3);
    }

    private void CreateRace()
    {
        EnterLobby();
        Press(TABS + "ShowCreateToggle");
        Press(CREATE + "CreateRoomButton");
        Assert.Equal(Screens.MultiPlayerPleaseWait, Current);
        Until(() => Current == Screens.MultiPlayerWaitingRoom);
    }

    private static LoadingScreenElementHandler[] LoadingRows()
    {
        return UnityEngine.Object.FindObjectsOfType<LoadingScreenElementHandler>();
    }

    /// <summary>Alice hosts a 2-lap race (or of the given laps), Bob joins, Alice presses Start.</summary>
    private void PressStart(Peer bob, int laps = 2)
    {
        PlayerPreferencesManager.Instance.SetNumberOfLaps(laps);
        CreateRace();
        bob.Join(_host, PhotonNetwork.room.Name, "Bob");
        Until(() => EngineHost.Find(ROOM + "StartRaceButton").GetComponent<Button>().interactable);
        Press(ROOM + "StartRaceButton");
        bob.Next(_host, "rpc", "StartRaceRPC");
    }

    /// <summary>
    /// Alice hosts a 2-lap race with Bob, Bob answering the loading handshake as a game does; returns the screen of the
    /// frame in which both loading rows reached Spawned, once the race screen shows.
    /// </summary>
    private string StartRace(Peer bob, int laps = 2)
    {
        PressStart(bob, laps);
        bob.Props("\"D\":0,\"GP\":1,\"LR\":2");
        while ((int?)bob.Next(_host, "props")["props"]["LR"] != (int)LoadingScreenUI.MultiplayerLoadingState.Activated) { }
        bob.Props("\"LR\":3");
        bob.Next(_host, "rpc", "SpawnCarRPC");
        bob.Send("{\"op\":\"inst\",\"buf\":true,\"prefab\":\"WingedCar\",\"view\":" + (bob.Actor * 1000 + 1) + ",\"pos\":[0,0,0],\"rot\":[0,0,0,1]}");
        bob.Props("\"LR\":4");
        Until(() => LoadingRows().Count(r => r.State == LoadingScreenUI.MultiplayerLoadingState.Spawned) == 2);
        string spawned = Screen();
        bob.Next(_host, "rpc", "IRDSStartRaceRPC");
        Until(() => Current == Screens.InGame);
        return spawned;
    }

    /// <summary>Full throttle (four presses, a frame apart) after the countdown, up to the results (and the given seconds).</summary>
    private void DriveToTheEnd(float results = 3.5f)
    {
        Wait(4.5f);
        for (int i = 0; i < 4; i++)
        {
            _host.Run("key UpArrow");
            Wait(0.1f);
        }
        Until(() => Current == Screens.EndOfGame, 120);
        Wait(results);
    }

    /// <summary>The game restarted on Alice's data folder, on the multiplayer page's filters.</summary>
    private HostSession RestartOnFilters()
    {
        HostSession host = TestGame.Start(Environment.GetEnvironmentVariable("GAME_DATA_DIR"), _server.GameEndPoint.ToString());
        EnterLobby(host);
        host.Run("press " + TABS + "ShowFiltersToggle");
        return host;
    }

    // The page connects; Create and Filters open only inside the lobby; leaving a room goes by please-wait to the lobby.
    [Fact]
    public void MultiplayerPageJoinsLobbyAndGatesTabs()
    {
        Press("UIManager/BottomBarUI/MainBackgroundButton/Tabs/MultiPlayerCreateRaceToggle");
        Toggle create = EngineHost.Find(TABS + "ShowCreateToggle").GetComponent<Toggle>();
        Assert.False(create.interactable);
        Until(() => Current == Screens.MultiPlayerLobby);
        Wait(3);
        string screen = Screen();
        Assert.Contains(TABS + "ShowFiltersToggle  toggle off\n", screen);
        Assert.Contains(LOBBY + "CurrentLobbyStatsText  text \"1 ONLINE PLAYERS/ 0 RACES IN PROGRESS\"", screen);
        Assert.Contains(LOBBY + "LobbyStatusText  text \"No races available right now.\"", screen);
        Assert.Contains(MP + "TopTitleImage  image TitleLobbySprite", screen);

        Press(TABS + "ShowCreateToggle");
        Press(CREATE + "CreateRoomButton");
        Until(() => Current == Screens.MultiPlayerWaitingRoom);
        Assert.False(create.interactable);
        Press(ROOM + "CloseButton");
        Assert.Equal(Screens.MultiPlayerPleaseWait, Current);
        Assert.False(PhotonNetwork.inRoom);
        Until(() => Current == Screens.MultiPlayerLobby);
        Assert.True(create.interactable);
    }

    // The list counts players and races, shows a row per waiting race, a full one not joinable; join random.
    [Fact]
    public void LobbyListsRacesAndJoinsRandomOpenOne()
    {
        using Peer bob = NewPeer(), carl = NewPeer();
        bob.Create(_host, 77, "", "", 2);
        carl.Create(_host, 78, "Full", "0000", 0, 1);
        EnterLobby();
        string screen = Screen();
        Assert.Contains(LOBBY + "CurrentLobbyStatsText  text \"3 ONLINE PLAYERS/ 2 RACES IN PROGRESS\"", screen);
        Assert.Contains(ROW + "ServerNameText  text \"<color=#A6F007FF>RACE 77</color>\"\n" + ROW + "CarImage  image WingedCarSprite\n"
            + ROW + "TrackImage  image ElbowsUp", screen);
        Assert.Contains(ROW + "NumberOfPlayersText  text \"<color=#A6F007FF>1 / 15</color> PLAYERS\"\n"
            + ROW + "LapCounterText  text \"<color=#A6F007FF>10</color> LAPS\"\n" + ROW + "JoinRoomButton  button\n", screen);
        Assert.Contains(ROW2 + "ServerNameText  text \"78 : Full\"\n" + ROW2 + "PadlockImage  image", screen);
        Assert.Contains(ROW2 + "NumberOfPlayersText  text \"RACE FULL\"\n" + ROW2 + "LapCounterText  text \"<color=#A6F007FF>10</color> LAPS\"\n"
            + ROW2 + "JoinRoomButton  button (not interactable)", screen);

        Press(LOBBY + "JoinRandomGameButton");
        Until(() => Current == Screens.MultiPlayerWaitingRoom);
        Assert.Equal("ElbowsUp,WingedCar,77", PhotonNetwork.room.Name);
    }

    // Join random (the button, or the bot's call) picks only shown, joinable rows, not a hidden row that still
    // holds a race that has started since.
    [Fact]
    public void JoinRandomSkipsHiddenRows()
    {
        using Peer bob = NewPeer(), carl = NewPeer();
        bob.Create(_host, 77, "Bobs", "1234", 0);
        carl.Create(_host, 78, "", "", 2);
        EnterLobby();
        carl.Send("{\"op\":\"props\",\"actor\":0,\"props\":{\"S\":" + (int)FSGRaceRoom.State.Ingame + "}}");
        Wait(1.5f);
        Assert.DoesNotContain("RACE 78", Screen());
        UIManager.Instance.MultiPlayerLobbyUIInstance.OnJoinRandomGameButtonClicked();
        Wait(2);
        Assert.False(PhotonNetwork.inRoom);
        Assert.Equal(Screens.MultiPlayerLobby, Current);
    }

    // The second listed race's row joins the second race (by its #2 path).
    [Fact]
    public void SecondRowJoinsTheSecondRace()
    {
        using Peer bob = NewPeer(), carl = NewPeer();
        bob.Create(_host, 77, "", "", 2);
        carl.Create(_host, 78, "", "", 0);
        EnterLobby();
        Assert.Contains(ROW2 + "ServerNameText  text \"<color=#A6F007FF>RACE 78</color>\"", Screen());
        Press(ROW2 + "JoinRoomButton");
        Until(() => Current == Screens.MultiPlayerWaitingRoom);
        Assert.Equal("CushinPushin,WingedCar,78", PhotonNetwork.room.Name);
    }

    // The password filter saved on is on again after a restart, and one press turns it off.
    [Fact]
    public void PasswordFilterKeepsItsToggleOverARestart()
    {
        const string FILTER = MP + "MultiPlayerFiltersUI/MainBackgroundButton/ScrollViewParent/PasswordFilter";
        EnterLobby();
        Press(TABS + "ShowFiltersToggle");
        Press(FILTER);
        Assert.Contains(FILTER + "  toggle on", Screen());
        HostSession host = RestartOnFilters();
        Assert.Contains(FILTER + "  toggle on", host.Run("screen"));
        host.Run("press " + FILTER);
        Assert.False(PlayerPreferencesManager.Instance.Prefs.Settings.PrivateRaceFilterState);
    }

    // A track filter, kept in the prefs, hides that track's races and counts them.
    [Fact]
    public void TrackFilterHidesAndCountsRaces()
    {
        using Peer bob = NewPeer();
        bob.Create(_host, 77, "", "", 0);
        EnterLobby();
        Assert.Contains(ROW + "ServerNameText", Screen());
        Press(TABS + "ShowFiltersToggle");
        string filter = MP + "MultiPlayerFiltersUI/MainBackgroundButton/ScrollViewParent/FilterTrackElementHandler(Clone)";
        Assert.Contains(filter + "/TrackText  text \"Cushin Pushin\"", Screen());
        Press(filter);
        Assert.Contains(filter + "/OnOffToggleImage  image OffState", Screen());
        Press(TABS + "ShowLobbyToggle");
        Wait(1.1f);
        string screen = Screen();
        Assert.Contains(LOBBY + "FilteredRacesText  text \"1 FILTERED RACE\"", screen);
        Assert.DoesNotContain(ROW, screen);
        string path = Path.Combine(Environment.GetEnvironmentVariable("GAME_DATA_DIR"), "playerprefs.json");
        string prefs = File.ReadAllText(path);
        Assert.Contains("{\\\"Track\\\":0,\\\"State\\\":true}", prefs);

        // Prefs without that track's filter: its toggle still turns on, the filter is not kept.
        File.WriteAllText(path, prefs.Replace("{\\\"Track\\\":0,\\\"State\\\":true},", ""));
        HostSession host = RestartOnFilters();
        host.Run("press " + filter);
        Assert.Contains(filter + "/OnOffToggleImage  image OffState", host.Run("screen"));
    }

    // A race of the chosen track, car, time and laps; please-wait, then its waiting room.
    [Fact]
    public void CreateRaceOpensItsWaitingRoom()
    {
        EnterLobby();
        Press(TABS + "ShowCreateToggle");
        Press(CREATE + "TrackToggleGroup/DTMToggle");
        Press(CREATE + "CarToggleGroup/MidgetCarToggle");
        Press(CREATE + "TimeOfDayToggleGroup/NightToggle");
        _host.Run("slide " + CREATE + "LapsSlider 12");
        Assert.Contains(CREATE + "NumberOfLapsText  text \"Laps: <color=#e9a70c>10</color>\"", Screen());
        Press(CREATE + "CreateRoomButton");
        Assert.Equal(Screens.MultiPlayerPleaseWait, Current);
        Until(() => Current == Screens.MultiPlayerWaitingRoom);
        string screen = Screen();
        Assert.Contains(ROOM + "CarImage  image MidgetCarSprite\n" + ROOM + "TimeOfDayImage1  image NightTimeSprite\n"
            + ROOM + "TimeOfDayImage2  image NightTimeGlowSprite\n" + ROOM + "TrackImage  image DTM\n"
            + ROOM + "LapCountText  text \"<color=#A6F007FF>10</color> LAPS\"", screen);
        Assert.Matches("ServerNameText  text \"<color=#A6F007FF>RACE \\d+</color>\"", screen);
        Assert.Contains(ROOM + "NumberOfPlayersText  text \"<color=#A6F007FF>1 / 15</color> PLAYERS\"", screen);
        Assert.DoesNotContain("PadlockImage", screen);
    }

    // A private race needs an appropriate name and a 4-digit password; its room shows the name and the padlock.
    [Fact]
    public void PrivateRaceNeedsNameAndPassword()
    {
        const string PRIVATE_RACE = "UIManager/PrivateRaceCreationUI/MainBackgroundButton/";
        EnterLobby();
        Press(TABS + "ShowCreateToggle");
        Press(CREATE + "PrivateRaceToggle");
        string screen = Screen();
        Assert.Contains(PRIVATE_RACE + "SubmitButton  button (not interactable)", screen);
        Assert.Contains(PRIVATE_RACE + "NameFeedbackText  text \"A race name is required.\"", screen);
        _host.Run("type " + PRIVATE_RACE + "NameInputField bastard");
        _host.Run("type " + PRIVATE_RACE + "PasswordInputField 123");
        screen = Screen();
        Assert.Contains(PRIVATE_RACE + "NameFeedbackText  text \"Name not appropriate.\"", screen);
        Assert.Contains(PRIVATE_RACE + "PasswordFeedbackText  text \"Password must have 4 digits.\"", screen);
        Assert.Contains(PRIVATE_RACE + "SubmitButton  button (not interactable)", screen);
        _host.Run("type " + PRIVATE_RACE + "NameInputField Night Owls");
        _host.Run("type " + PRIVATE_RACE + "PasswordInputField 1234");
        Press(PRIVATE_RACE + "SubmitButton");
        Assert.Contains(CREATE + "PrivateRaceText  text \"<color=#e9a70c>Night Owls</color> - [1234]\"", Screen());
        Press(CREATE + "CreateRoomButton");
        Until(() => Current == Screens.MultiPlayerWaitingRoom);
        screen = Screen();
        Assert.Contains(ROOM + "PadlockImage  image", screen);
        Assert.Matches("ServerNameText  text \"\\d+ : Night Owls\"", screen);
    }

    // A private race asks for its password: a wrong one is refused, the right one joins.
    [Fact]
    public void PasswordEntryJoinsOnlyWithRightPassword()
    {
        const string PASSWORD_ENTRY = "UIManager/PasswordEntryUI/MainBackgroundButton/";
        using Peer bob = NewPeer();
        bob.Create(_host, 77, "Bobs", "1234", 0);
        EnterLobby();
        Assert.Contains(ROW + "ServerNameText  text \"77 : Bobs\"\n" + ROW + "PadlockImage  image", Screen());
        Press(ROW + "JoinRoomButton");
        Assert.Equal(Screens.MultiPlayerPasswordEntry, Current);
        _host.Run("type " + PASSWORD_ENTRY + "TextInputField 9999");
        Press(PASSWORD_ENTRY + "SubmitButton");
        Wait(1);
        Assert.Contains(PASSWORD_ENTRY + "FeedbackText  text \"Invalid Password\"", Screen());
        Assert.False(PhotonNetwork.inRoom);
        _host.Run("type " + PASSWORD_ENTRY + "TextInputField 1234");
        Press(PASSWORD_ENTRY + "SubmitButton");
        Until(() => Current == Screens.MultiPlayerWaitingRoom);
        string screen = Screen();
        Assert.Contains(ROOM_ROW + "NameText  text \"Alice\"", screen);
        Assert.Contains(ROOM_ROW2 + "HostText  text \"HOST\"\n" + ROOM_ROW2 + "NameText  text \"Bob\"", screen);
    }

    // The room lists its players, the host and who is ready; the host starts once two are in; the race begins for all.
    [Fact]
    public void WaitingRoomStartsOnceTwoAreIn()
    {
        CreateRace();
        Assert.Contains(ROOM + "StartRaceButton  button (not interactable)", Screen());
        using Peer bob = NewPeer();
        bob.Join(_host, PhotonNetwork.room.Name, "Bob");
        bob.Props("\"RC\":true");
        Until(() => PhotonNetwork.playerList.Length == 2 && PhotonNetwork.playerList[1].CustomProperties["RC"] is true);
        Wait(1);
        string screen = Screen();
        Assert.Contains(ROOM + "StartRaceButton  button\n", screen);
        Assert.Contains(ROOM + "NumberOfPlayersText  text \"<color=#A6F007FF>2 / 15</color> PLAYERS\"", screen);
        Assert.Contains(ROOM_ROW + "HostText  text \"HOST\"\n" + ROOM_ROW + "NameText  text \"Alice\"\n", screen);
        Assert.Contains(ROOM_ROW2 + "NameText  text \"Bob\"\n" + ROOM_ROW2 + "ReadyCheckText  text \"\"\n"
            + ROOM_ROW2 + "ReadyCheckButton  button (not interactable)\n" + ROOM_ROW2 + "ReadyStateCheckMarkImage  image", screen);

        Press(ROOM + "StartRaceButton");
        Assert.Equal(Screens.LoadingScreen, Current);
        Assert.Equal((int)FSGRaceRoom.State.Ingame, (int)bob.Next(_host, "props")["props"]["S"]);
        JsonObject start = bob.Next(_host, "rpc", "StartRaceRPC");
        Assert.Equal(new[] { 1, 2 }, start["args"]["O"][0]["I"].AsArray().Select(n => (int)n).OrderBy(n => n));
    }

    // AFK_TIMER seconds in a room without input take the player out with the AFK warning; input restarts the wait.
    [Fact]
    public void IdlePlayerIsTakenOutOfTheRoom()
    {
        CreateRace();
        _host.Wait(GameConstants.AFK_TIMER - 10);
        _host.Run("key Space");
        _host.Wait(GameConstants.AFK_TIMER - 10);
        Assert.True(PhotonNetwork.inRoom);
        _host.Wait(11);
        Assert.False(PhotonNetwork.inRoom);
        Assert.Equal(Screens.AFKWarningScreen, Current);
        string screen = Screen();
        Assert.Contains(WARNING + "TitleText  text \"AFK\"", screen);
        Assert.Contains(WARNING + "CentreText  text \"You have been away for too long. Try again later.\"", screen);
    }

    // A join that fails (the race has gone) shows the generic warning; Close goes home.
    [Fact]
    public void FailedJoinShowsGenericWarning()
    {
        using Peer bob = NewPeer();
        bob.Create(_host, 77, "", "", 0);
        EnterLobby();
        bob.Send("{\"op\":\"leave\"}");
        bob.Next(null, "left");
        Press(ROW + "JoinRoomButton");
        Until(() => Current == Screens.GenericWarning);
        string screen = Screen();
        Assert.Contains(WARNING + "TitleText  text \"Something went wrong\"", screen);
        Assert.Contains(WARNING + "CentreText  text \"Please try again later.\"", screen);
        Press(WARNING + "CloseButton");
        Assert.Equal(Screens.HomeScreen, Current);
    }

    // Multiplayer: both players' rows reach Spawned; the race starts with Bob's car a copy placed from his state.
    [Fact]
    public void LoadingHandshakeSpawnsBothCarsAndStarts()
    {
        const string ROWS = "UIManager/LoadingScreenUI/MainBackgroundButton/MultiplayerScrollRect/MultiplayerScrollViewContentParent/LoadingScreenElementHandler(Clone)";
        using Peer bob = NewPeer();
        string spawned = StartRace(bob);
        foreach ((string row, string name) in new[] { (ROWS + "/", "Alice"), (ROWS + "#2/", "Bob") })
        {
            Assert.Contains(row + "NameText  text \"" + name + "\"\n" + row + "StatusImage1  image LoadingSpriteBlack\n"
                + row + "StatusImage2  image LoadingSpriteBlack\n" + row + "StatusImage3  image LoadingSpriteGreen", spawned);
        }

        // Bob's game sends his car 50 m round the lap: his copy goes there and leads.
        float radius = 380f / (2f * Mathf.PI), angle = 50f / radius;
        float[] state = new float[24];
        state[0] = radius * Mathf.Sin(angle);
        state[2] = radius - radius * Mathf.Cos(angle);
        state[6] = 1f;
        bob.Send("{\"op\":\"ser\",\"view\":" + (bob.Actor * 1000 + 1) + ",\"data\":{\"O\":[{\"B\":\""
            + Convert.ToBase64String(state.SelectMany(BitConverter.GetBytes).ToArray()) + "\"}]}}");
        Wait(5);
        Assert.Equal(state[0], EngineHost.Find("Bob").transform.position.x, 0);
        string screen = Screen();
        Assert.Contains("InGamePositionElement1/DriverNameText  text \"Bob\"", screen);
        Assert.Contains("InGamePositionElement2/DriverNameText  text \"Alice\"", screen);
        Assert.Contains("CurrentPositionText  text \"<color=#ffff00ff>2</color>/2\"", screen);
    }

    // Multiplayer: the visor tear-offs come from the room's laps, one per 5 (at least 6), not the last race's.
    [Fact]
    public void TearOffsFollowTheRoomsLaps()
    {
        using Peer bob = NewPeer();
        IRDSStatistics.totalLaps = 2;
        StartRace(bob, 40);
        Wait(4.5f);
        Assert.Contains("VisorCountText  text \"8\"", Screen());
    }

    // The results list finishers with best laps, then those racing; once all have finished, both voting restarts.
    [Fact]
    public void ResultsVoteRestartsTheRace()
    {
        const string RESULTS = "UIManager/EndOfGameUI/MainBackgroundButton/";
        const string ROWS = RESULTS + "MainBg/MultiPlayerEndOfRaceBgGo/Results/MultiPlayerResultElement";
        // A hot-laps race whose results are closed before their Restart comes in (at 3.25 s).
        Press("UIManager/BottomBarUI/MainBackgroundButton/Tabs/SinglePlayerToggle");
        Press(HOT_LAPS + "RaceSettingsSelectionButton");
        _host.Run("slide UIManager/RaceOptionsUI/MainBackgroundButton/SlidersLayoutElement/AIQuantitySlider 0");
        Press("UIManager/RaceOptionsUI/MainBackgroundButton/ApplyButton");
        Press(HOT_LAPS + "StartRaceButton");
        Until(() => Current == Screens.InGame);
        DriveToTheEnd(3.1f);
        Press(RESULTS + "CloseGameButton");

        using Peer bob = NewPeer();
        StartRace(bob);
        DriveToTheEnd();
        string best = RaceHelpers.FormatTime(IRDSStatistics.CurrentCar.fastestLapTime);
        string screen = Screen();
        Assert.Contains(ROWS + "1/DriverNameText  text \"Alice\"", screen);
        Assert.Contains(ROWS + "1/BestLapTimeText  text \"" + best + "\"\n" + ROWS + "1/FinishPositionText  text \"1\"", screen);
        Assert.Matches("Element2/DriverNameText  text \"Bob in race\\.*\"", screen);
        Assert.DoesNotContain(ROWS + "3", screen);
        Assert.Contains(RESULTS + "RestartGameButton  button (not interactable)\n" + RESULTS + "RestartGameButtonText  text \"VOTE RESTART\"", screen);

        bob.Props("\"BLT\":{\"f\":" + BitConverter.SingleToInt32Bits(21.5f) + "}");
        bob.Rpc("EndOfGameMessageRPC");
        Wait(1.5f);
        screen = Screen();
        Assert.Contains(ROWS + "2/DriverNameText  text \"Bob\"", screen);
        Assert.Contains(ROWS + "2/BestLapTimeText  text \"0:21.500\"\n" + ROWS + "2/FinishPositionText  text \"2\"", screen);
        Assert.Matches("RestartGameButton  button\n.*RestartGameButtonText  text \"VOTE RESTART - \\d+s\"", screen);

        Press(RESULTS + "RestartGameButton");
        bob.Props("\"WTR\":true");
        Wait(1.5f);
        Assert.Contains(ROWS + "2/StatusIcon  image RestartingIcon", Screen());
        JsonObject restart = bob.Next(_host, "rpc", "StartRaceRPC");
        Assert.Equal(2, restart["args"]["O"][0]["I"].AsArray().Count);
        Assert.Equal(Screens.LoadingScreen, Current);
    }

    // A player who leaves before the finish is listed DNF and disconnected; the one left is told there are too few.
    [Fact]
    public void LeaverIsListedDnfAndTooFewAreLeft()
    {
        const string ROWS = "UIManager/EndOfGameUI/MainBackgroundButton/MainBg/MultiPlayerEndOfRaceBgGo/Results/MultiPlayerResultElement";
        using Peer bob = NewPeer();
        StartRace(bob);
        bob.Send("{\"op\":\"leave\"}");
        DriveToTheEnd();
        string screen = Screen();
        Assert.Contains(ROWS + "2/DriverNameText  text \"Bob\"", screen);
        Assert.Contains(ROWS + "2/StatusIcon  image DisconnectedIcon", screen);
        Assert.Contains(ROWS + "2/FinishPositionText  text \"DNF\"", screen);
        Assert.Contains("UIManager/EndOfGameUI/MainBackgroundButton/NotEnoughPlayersGo/NotEnoughPlayersCloseButton  button", screen);
    }

    // A player who never loads is dropped after 40 refreshes (about 40 s), and the race goes on without him.
    [Fact]
    public void PlayerWhoNeverLoadsIsDroppedAfterFortyRefreshes()
    {
        using Peer bob = NewPeer();
        PressStart(bob);
        Wait(35);
        Assert.Equal(Screens.LoadingScreen, Current);
        Until(() => Current == Screens.InGame);
        Assert.Null(EngineHost.Find("Bob"));
    }
}
