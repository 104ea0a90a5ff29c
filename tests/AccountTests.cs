using System;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Two players (two data folders) on one services store, as two devices on one back end.
public class AccountTests
{
    private const string HOME = "UIManager/ScrollableMainMenu/MainBackgroundButton/HomeScreenUI/";
    private const string HOT_LAPS = "UIManager/ScrollableMainMenu/MainBackgroundButton/HotLapsUI/";
    private const string TABS = "UIManager/BottomBarUI/MainBackgroundButton/Tabs/";
    private const string NAME = "UIManager/NameEntryUI/MainBackgroundButton/";
    private const string SETTINGS = "UIManager/AppSettingsUI/MainBackgroundButton/";
    private const string WARNING = "UIManager/GenericWarningUI/MainBackgroundButton/";
    private const string BOARD = "UIManager/LeaderboardsUI/MainBackgroundButton/LeaderboardDisplayGameObject/";

    private readonly string _dir = Path.Combine(Path.GetTempPath(), "accounttests-" + Guid.NewGuid().ToString("N"));

    private string Store
    {
        get { return Path.Combine(_dir, "services.json"); }
    }

    private HostSession Player(string player, UIManager.UIScreen screen = UIManager.UIScreen.HomeScreen)
    {
        return TestGame.Start(Path.Combine(_dir, player), servicesStore: Store, screen: screen);
    }

    private void EditStore(Action<JObject> edit)
    {
        JObject store = JObject.Parse(File.ReadAllText(Store));
        edit(store);
        File.WriteAllText(Store, store.ToString());
    }

    private static string Rename(HostSession host, string name)
    {
        host.Run("press " + HOME + "NamePlateButton");
        host.Run("type " + NAME + "DriverNameInputField " + name);
        host.Wait(0.1f);
        host.Run("press " + NAME + "ApplyButton");
        host.Wait(0.5f);
        return host.Run("screen");
    }

    // Hot laps (no AI) on Cushin Pushin (or the given track) in the winged car, at a throttle of presses/4; back on Home.
    private static void HotLaps(HostSession host, int presses, string track = "CushinPushin")
    {
        host.Run("press " + TABS + "SinglePlayerToggle");
        host.Run("press " + HOT_LAPS + "RaceSettingsSelectionButton");
        host.Run("slide UIManager/RaceOptionsUI/MainBackgroundButton/SlidersLayoutElement/AIQuantitySlider 0");
        host.Run("press UIManager/RaceOptionsUI/MainBackgroundButton/ApplyButton");
        host.Run("press " + HOT_LAPS + "TrackSelectionButton");
        host.Run("press UIManager/TrackSelectionUI/MainBackgroundButton/TrackSelectionToggleGroup/" + track + "Toggle");
        host.Run("press UIManager/TrackSelectionUI/MainBackgroundButton/ApplyButton");
        host.Run("press " + HOT_LAPS + "StartRaceButton");
        host.Wait(8);
        for (int i = 0; i < presses; i++)
        {
            host.Run("key UpArrow");
            host.Wait(0.1f);
        }
        host.Wait(300);
        Assert.Equal(UIManager.UIScreen.EndOfGame, UIManager.Instance.CurrentUIScreen);
        host.Run("press UIManager/EndOfGameUI/MainBackgroundButton/CloseGameButton");
        host.Run("press " + TABS + "HomeScreenToggle");
    }

    // Too short and a registered driver's name are refused; a valid name shows on Home; another player can't take it.
    [Fact]
    public void NameEntryChecksAndRenames()
    {
        HostSession host = Player("A");
        host.Run("press " + HOME + "NamePlateButton");
        host.Run("type " + NAME + "DriverNameInputField Bob");
        host.Wait(0.1f);
        string screen = host.Run("screen");
        Assert.Contains(NAME + "PlayerNameFeedbackText  text \"Name too short\"", screen);
        Assert.Contains(NAME + "ApplyButton  button (not interactable)", screen);
        host.Run("type " + NAME + "DriverNameInputField Brett Wilson");
        host.Wait(0.1f);
        screen = host.Run("screen");
        Assert.Contains(NAME + "PlayerNameFeedbackText  text \"Name not appropriate\"", screen);
        Assert.Contains(NAME + "ApplyButton  button (not interactable)", screen);
        host.Run("press " + NAME + "CloseButton");
        Assert.Contains(HOME + "PlayerNameText  text \"Speedy Ann\"", Rename(host, "Speedy Ann"));

        host = Player("B");
        screen = Rename(host, "Speedy Ann");
        Assert.Contains(NAME + "PlayerNameFeedbackText  text \"Name not available. Try another one.\"", screen);
        Assert.Equal(UIManager.UIScreen.NameEntry, UIManager.Instance.CurrentUIScreen);
    }

    // After four races the Stats button shows the counts of those races.
    [Fact]
    public void StatisticsShowFourRaces()
    {
        HostSession host = Player("A");
        for (int i = 0; i < 4; i++)
        {
            HotLaps(host, 4);
        }
        host.Run("press " + HOME + "StatsButton");
        host.Wait(5);
        string screen = host.Run("screen");
        foreach (string line in new[] { "RaceCompletedText  text \"4 races completed\"", "TotalLapsCompletedText  text \"20 laps completed\"",
            "FirstPlaceWinsText  text \"4\"", "OthersPlaceWinsText  text \"0\"", "XPLevelText  text \"XP Level: 1\"" })
        {
            Assert.Contains("UIManager/StatisticsUI/MainBackgroundButton/" + line, screen);
        }
        Assert.Contains("PlayTimeText  text \"" + (int)(Time.realtimeSinceStartup / 60) + " minutes played\"", screen);
    }

    // Both players' best laps on the board of the track and car, fastest first, the player's own row marked.
    [Fact]
    public void LeaderboardListsBothPlayersBestLaps()
    {
        HostSession host = Player("A");
        Rename(host, "Speedy Ann");
        HotLaps(host, 4);
        HotLaps(host, 2);
        host = Player("B");
        Rename(host, "Steady Bob");
        HotLaps(host, 2);

        host.Run("press " + HOME + "LeaderboardsButton");
        host.Run("press UIManager/LeaderboardsUI/MainBackgroundButton/TrackSelectionGameObject/ScrollViewContent/LeaderboardTrackSelectionButton(Clone)");
        host.Wait(0.1f);
        string screen = host.Run("screen");
        Assert.Contains(BOARD + "CarText  text \"Winged\"", screen);
        // A's best (full throttle) stays ahead of B's half-throttle lap, although A's last race was at half throttle too.
        Match rows = Regex.Match(screen, "NameText  text \"Speedy Ann\"\n.*PositionText  text \"1\"\n.*TimeText  text \"(.+)\"\n.*OthersBackground\n"
            + ".*NameText  text \"Steady Bob\"\n.*PositionText  text \"2\"\n.*TimeText  text \"(.+)\"\n.*PlayerBackground");
        Assert.True(rows.Success, screen);
        Assert.True(string.CompareOrdinal(rows.Groups[1].Value, rows.Groups[2].Value) < 0, screen);
    }

    // The track buttons past the first open their own boards (by their #N paths): Dirt Trackin Motorplex with the
    // lap posted there, Elbows Up with none, which says so.
    [Fact]
    public void LaterTrackButtonsOpenTheirBoards()
    {
        const string BUTTONS = "UIManager/LeaderboardsUI/MainBackgroundButton/TrackSelectionGameObject/ScrollViewContent/LeaderboardTrackSelectionButton(Clone)";
        HostSession host = Player("A");
        Rename(host, "Speedy Ann");
        HotLaps(host, 4, "DTM");
        host.Run("press " + HOME + "LeaderboardsButton");
        Assert.Equal("", host.Run("press " + BUTTONS + "#2"));
        host.Wait(0.1f);
        string screen = host.Run("screen");
        Assert.Contains(BOARD + "TrackImage  image DTM", screen);
        Assert.Matches(BOARD + "LeaderboardScrollView/.*NameText  text \"Speedy Ann\"", screen);
        Assert.DoesNotContain("NoLeaderboardText", screen);
        host.Run("press " + BOARD + "CloseButtonContentScreen");
        Assert.Equal("", host.Run("press " + BUTTONS + "#3"));
        host.Wait(0.1f);
        screen = host.Run("screen");
        Assert.Contains(BOARD + "TrackImage  image ElbowsUp", screen);
        Assert.Contains(BOARD + "NoLeaderboardText  text", screen);
        Assert.DoesNotContain(BOARD + "LeaderboardScrollView/", screen);
    }

    // B linking the Facebook user that A linked gets the link error; the old account or a force link resolves it.
    [Fact]
    public void FacebookLinkErrorThenOldAccountOrForceLink()
    {
        HostSession host = Player("A");
        Rename(host, "Speedy Ann");
        string first = PlayFabManager.Instance.PFID;
        host.Run("press UIManager/TopBarUI/MainBackgroundButton/AppSettingsButton");
        host.Run("press " + SETTINGS + "FBLoginButton");
        host.Wait(11);
        Assert.Contains(SETTINGS + "FBLoginButtonText  text \"Log out of Facebook\"", host.Run("screen"));

        host = Player("B");
        host.Run("press UIManager/TopBarUI/MainBackgroundButton/AppSettingsButton");
        host.Run("press " + SETTINGS + "FBLoginButton");
        host.Wait(0.5f);
        Assert.Equal(UIManager.UIScreen.LinkError, UIManager.Instance.CurrentUIScreen);
        host.Run("press UIManager/LinkErrorUI/MainBackgroundButton/LoginWithOldAccountButton");
        host.Wait(0.5f);
        Assert.Equal(first, PlayFabManager.Instance.PFID);
        Assert.Contains(HOME + "PlayerNameText  text \"Speedy Ann\"", host.Run("screen"));

        host = Player("C");
        string third = PlayFabManager.Instance.PFID;
        host.Run("press UIManager/TopBarUI/MainBackgroundButton/AppSettingsButton");
        host.Run("press " + SETTINGS + "FBLoginButton");
        host.Wait(0.5f);
        host.Run("press UIManager/LinkErrorUI/MainBackgroundButton/ForceLinkButton");
        host.Wait(0.5f);
        Assert.Equal(UIManager.UIScreen.HomeScreen, UIManager.Instance.CurrentUIScreen);
        JObject accounts = (JObject)JObject.Parse(File.ReadAllText(Store))["Accounts"];
        Assert.Equal("fb-user-1", (string)accounts[third]["FacebookId"]);
        Assert.Null((string)accounts[first]["FacebookId"]);
    }

    // The ban flag gives the banned screen; leaderboard posts, online races and career races are refused.
    [Fact]
    public void BannedAccountSeesBannedScreenAndMayOnlyPractice()
    {
        Player("A");
        string id = PlayFabManager.Instance.PFID;
        EditStore(store => store["Accounts"][id]["Banned"] = true);
        HostSession host = Player("A", UIManager.UIScreen.BannedWarningScreen);
        string screen = host.Run("screen");
        Assert.Contains(WARNING + "TitleText  text \"You're banned\"", screen);
        Assert.Contains(WARNING + "CentreText  text \"You may still practice but can't post leaderboard results, race online or career races.\"", screen);
        host.Run("press " + WARNING + "CloseButton");
        Assert.Equal(UIManager.UIScreen.HomeScreen, UIManager.Instance.CurrentUIScreen);

        HotLaps(host, 4);
        Assert.Empty(JObject.Parse(File.ReadAllText(Store))["Accounts"][id]["Statistics"]);

        host.Run("press " + TABS + "MultiPlayerCreateRaceToggle");
        host.Wait(1);
        Assert.Contains(WARNING + "TitleText  text \"You're banned\"", host.Run("screen"));
        Assert.False(PhotonNetwork.connected || PhotonNetwork.connecting);
        host.Run("press " + WARNING + "CloseButton");

        host.Run("press " + TABS + "CareerScreenToggle");
        host.Wait(3);
        host.Run("press UIManager/ScrollableMainMenu/MainBackgroundButton/CareerUI/NextCareerRaceButton");
        host.Wait(1);
        Assert.Equal(UIManager.UIScreen.BannedWarningScreen, UIManager.Instance.CurrentUIScreen);
        Assert.Null(ApplicationManager.Instance.SceneLoadingRoutine);
    }

    // The title data's latest version for this platform: the same version starts normally, a newer one blocks
    // the app with the version error, whose Download opens the store page.
    [Fact]
    public void NewerVersionShowsVersionErrorWithDownload()
    {
        string key = "LatestVersion" + GameConstants.APPLICATION_VERSION_PLATFORM_SUFFIX;
        Player("A");
        EditStore(store => store["TitleData"][key] = Application.version);
        HostSession host = Player("A");
        Assert.DoesNotContain("VersionErrorUI", host.Run("screen"));

        EditStore(store => store["TitleData"][key] = "9.0.0");
        host = Player("A", UIManager.UIScreen.VersionError);
        Assert.Contains("UIManager/VersionErrorUI/MainBackgroundButton/DownloadButton  button", host.Run("screen"));
        // It covers the menu: neither the bars nor a page take a press.
        Assert.StartsWith("error: ", host.Run("press " + TABS + "SinglePlayerToggle"));
        Assert.StartsWith("error: ", host.Run("press " + HOT_LAPS + "StartRaceButton"));
        Assert.Equal(UIManager.UIScreen.VersionError, UIManager.Instance.CurrentUIScreen);
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        host.Run("press UIManager/VersionErrorUI/MainBackgroundButton/DownloadButton");
        Console.SetOut(console);
        Assert.Contains("OpenURL: market://details?id=com.example.racegame", output.ToString());
    }

    // A registered driver's name is refused also when typed with a trailing space (the name is trimmed).
    [Fact]
    public void DriverNameWithTrailingSpaceIsRefused()
    {
        HostSession host = Player("A");
        host.Run("press " + HOME + "NamePlateButton");
        // The host's commands trim what they type, so the keys go to the field directly.
        EngineHost.Find(NAME + "DriverNameInputField").GetComponent<InputField>().text = "Brett Wilson ";
        host.Wait(0.1f);
        Assert.Contains(NAME + "PlayerNameFeedbackText  text \"Name not appropriate\"", host.Run("screen"));
    }
}
