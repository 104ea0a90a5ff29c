using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RaceTests
{
    private const string PAGE = "UIManager/ScrollableMainMenu/MainBackgroundButton/HotLapsUI/";
    private const string OPTIONS = "UIManager/RaceOptionsUI/MainBackgroundButton/";
    private const string TOP = "UIManager/TopBarUI/MainBackgroundButton/";
    private const string HUD = "UIManager/InGameScreenUI/MainBackgroundButton/";
    private const string END = "UIManager/EndOfGameUI/MainBackgroundButton/";

    private static PlayerPreferences Prefs => PlayerPreferencesManager.Instance.Prefs;

    private static HostSession OpenPage(int aiQuantity)
    {
        HostSession host = TestGame.Start();
        host.Run("press UIManager/BottomBarUI/MainBackgroundButton/Tabs/SinglePlayerToggle");
        host.Wait(1);
        host.Run("press " + PAGE + "RaceSettingsSelectionButton");
        host.Run("slide " + OPTIONS + "SlidersLayoutElement/AIQuantitySlider " + aiQuantity);
        host.Run("press " + OPTIONS + "ApplyButton");
        return host;
    }

    // Starts the race, waits out the loading bar and the countdown, then raises the throttle a quarter a step.
    private static HostSession Race(int aiQuantity, int throttleSteps)
    {
        HostSession host = OpenPage(aiQuantity);
        host.Run("press " + PAGE + "StartRaceButton");
        host.Wait(10);
        Throttle(host, throttleSteps);
        return host;
    }

    private static void Throttle(HostSession host, int steps)
    {
        for (int i = 0; i < steps; i++)
        {
            host.Run("key UpArrow");
            host.Wait(0.1f);
        }
    }

    // Runs until the results show, then until their rows have come in (3 s before the screen takes input).
    private static string Finish(HostSession host, float seconds = 3.5f)
    {
        for (int i = 0; i < 3000 && UIManager.Instance.CurrentUIScreen != UIManager.UIScreen.EndOfGame; i++)
        {
            host.Wait(0.1f);
        }
        host.Wait(seconds);
        return host.Run("screen");
    }

    private static string[] Column(string screen, string field)
    {
        return Regex.Matches(screen, "/" + field + "  text \"(.*)\"").Select(m => m.Groups[1].Value).ToArray();
    }

    // The start names hot laps or a race by the AI quantity; Start stores it and the mode, shows the loading
    // screen and loads the scene of the last played track.
    [Fact]
    public void SinglePlayerPageStartsHotLapsOrRace()
    {
        HostSession host = OpenPage(0);
        string track = Prefs.Tracks.LastPlayedTrack.ToString();
        string screen = host.Run("screen");
        Assert.Contains(PAGE + "StartRaceButtonText  text \"START HOT LAPS\"", screen);
        Assert.Contains(PAGE + "AIQuantityText  text \" - \"", screen);
        Assert.Contains(PAGE + "PreferredTrackImage  image " + track, screen);
        Assert.Contains(PAGE + "CurrentLapCountText  text \"5\"", screen);

        host.Run("press " + PAGE + "RaceSettingsSelectionButton");
        host.Run("slide " + OPTIONS + "SlidersLayoutElement/AIQuantitySlider 3");
        host.Run("press " + OPTIONS + "ApplyButton");
        Assert.Contains(PAGE + "StartRaceButtonText  text \"START RACE\"", host.Run("screen"));
        host.Run("press " + PAGE + "StartRaceButton");
        Assert.Equal(UIManager.UIScreen.LoadingScreen, UIManager.Instance.CurrentUIScreen);
        Assert.Equal(GameConstants.RaceType.SinglePlayer, Prefs.Settings.LastRaceMode);
        Assert.Equal(3, Prefs.Tracks.AIQuantity);
        host.Wait(6);
        Assert.Equal(track, SceneManager.GetActiveScene().name);
    }

    // A tip, the track's icon and a 5 s bar; the loaded track scene waits at 0.9 until the bar is full.
    [Fact]
    public void LoadingScreenActivatesTrackOnceBarIsFull()
    {
        HostSession host = OpenPage(3);
        string track = Prefs.Tracks.LastPlayedTrack.ToString();
        host.Run("press " + PAGE + "StartRaceButton");
        host.Wait(2.5f);
        string screen = host.Run("screen");
        Assert.Contains(GameConstants.LoadingTips, tip => screen.Contains("LoadingScreenUI/MainBackgroundButton/LoadingTipText  text \"" + tip + "\""));
        Assert.Contains("LoadingScreenUI/MainBackgroundButton/TrackIconImage  image " + track, screen);
        Assert.InRange(int.Parse(Regex.Match(screen, "LoadingPercentageText  text \"(\\d+)%\"").Groups[1].Value), 45, 55);
        Assert.Equal(0.9f, ApplicationManager.Instance.SceneLoadingRoutine.progress);
        host.Wait(2.3f);
        Assert.NotEqual(track, SceneManager.GetActiveScene().name);
        host.Wait(0.4f);
        Assert.Equal(track, SceneManager.GetActiveScene().name);
    }

    // Countdown, then laps, lap time, record, delta, positions and trackers by the AI's real names, tear-offs
    // with Space, the camera button, pause with Resume, and the top bar's Restart and Home.
    [Fact]
    public void HudCountsDownThenFollowsTheRace()
    {
        HostSession host = OpenPage(3);
        host.Run("press " + PAGE + "StartRaceButton");
        host.Wait(5.5f);
        Assert.Contains(HUD + "CountdownImage  image Countdown3", host.Run("screen"));
        host.Wait(3);
        Assert.Contains(HUD + "CountdownImage  image CountdownGo", host.Run("screen"));
        Assert.False(IRDSStatistics.canRace);
        host.Wait(1);
        string screen = host.Run("screen");
        Assert.True(IRDSStatistics.canRace);
        Assert.DoesNotContain("CountdownImage", screen);
        Assert.Contains(HUD + "CurrentLapText  text \"<color=#ffff00ff>1</color>/5\"", screen);
        Assert.Contains(HUD + "RecordLapTimeText  text \"-\"", screen);
        Assert.Contains(HUD + "VisorCountText  text \"6\"", screen);
        string[] aiNames = IRDSManagerFSGAssistant.Instance.OtherPlayers.Select(ai => GameConstants.GetDriverData(ai.CarControllerAiInstance.GetDriverName()).RealName).ToArray();
        Assert.Equal(aiNames.OrderBy(n => n), Column(screen, "DriverNameText").Where(n => n != Prefs.Settings.PlayerName).OrderBy(n => n));
        Assert.Equal(aiNames.OrderBy(n => n), Column(screen, "PlayerNameText").OrderBy(n => n));

        host.Run("key Space");
        host.Run("press " + HUD + "CameraButton");
        host.Wait(0.1f);
        Assert.Contains(HUD + "VisorCountText  text \"5\"", host.Run("screen"));
        Assert.Equal(GameConstants.CarCameraTypes.ExteriorFar, Prefs.Cars.CameraLocation);

        Throttle(host, 4);
        host.Wait(20);
        IRDSCarControllerAI player = IRDSStatistics.CurrentCar;
        screen = host.Run("screen");
        Assert.Contains(HUD + "CurrentLapText  text \"<color=#ffff00ff>2</color>/5\"", screen);
        Assert.Contains(HUD + "RecordLapTimeText  text \"" + RaceHelpers.FormatTime(player.fastestLapTime) + "\"", screen);
        Assert.Matches(HUD + "LapTimeDeltaText  text \"\\+?\\d:\\d\\d\\.\\d{3}\"", screen);
        Assert.Matches(HUD + "CurrentPositionText  text \"<color=#ffff00ff>[1-4]</color>/4\"", screen);

        host.Run("press " + HUD + "PauseButton");
        float lapTime = PlayerAPI.Instance.CurrentLapTime;
        host.Wait(2);
        Assert.Equal(lapTime, PlayerAPI.Instance.CurrentLapTime);
        screen = host.Run("screen");
        Assert.Contains(OPTIONS + "ResumeButton  button", screen);
        Assert.Contains(TOP + "HomeButton  button", screen);
        Assert.Contains(TOP + "RestartRaceButton  button", screen);
        host.Run("press " + OPTIONS + "ResumeButton");
        host.Wait(0.5f);
        Assert.Equal(UIManager.UIScreen.InGame, UIManager.Instance.CurrentUIScreen);
        Assert.Equal(lapTime + 0.5f, PlayerAPI.Instance.CurrentLapTime, 0.05f);

        host.Run("press " + HUD + "PauseButton");
        host.Run("press " + TOP + "RestartRaceButton");
        Assert.Equal(UIManager.UIScreen.LoadingScreen, UIManager.Instance.CurrentUIScreen);
        host.Wait(6);
        Assert.Contains(HUD + "CurrentLapTimeText  text \"0:00.000\"", host.Run("screen"));
        host.Run("press " + HUD + "PauseButton");
        host.Run("press " + TOP + "HomeButton");
        host.Wait(0.1f);
        Assert.Equal(UIManager.UIScreen.SinglePlayer, UIManager.Instance.CurrentUIScreen);
        Assert.Equal(GameConstants.EMPTY_SCENE, SceneManager.GetActiveScene().name);
    }

    // The dirt on the driver's view builds as the car runs, and a tear-off (Space) wipes it.
    [Fact]
    public void DirtBuildsAndATearOffWipesIt()
    {
        const string DIRT = "UIManager/DirtOnScreenCanvas/DirtImage  image DirtSprite";
        HostSession host = Race(0, 4);
        host.Wait(1);
        float[] dirt = new float[2];
        for (int i = 0; i < dirt.Length; i++)
        {
            host.Wait(2);
            dirt[i] = float.Parse(Regex.Match(host.Run("screen"), DIRT + " alpha ([\\d.]+)\n").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
        }
        Assert.InRange(dirt[0], 0.01f, dirt[1] - 0.01f);
        host.Run("key Space");
        host.Wait(0.1f);
        Assert.Contains(DIRT + " alpha 0\n", host.Run("screen"));
    }

    // Hot laps list the laps fastest first and the personal best; Restart runs them again.
    [Fact]
    public void HotLapsListLapsFastestFirstWithPersonalBest()
    {
        HostSession host = Race(0, 4);
        Assert.Equal(GameConstants.RaceType.HotLaps, Prefs.Settings.LastRaceMode);
        Assert.Contains(HUD + "CurrentPositionText  text \"-/-\"", host.Run("screen"));
        string screen = Finish(host);
        string[] times = Column(screen, "LapTimeText");
        Assert.Equal(new[] { "1", "2", "3", "4", "5" }, Column(screen, "LapIndexText").OrderBy(n => n));
        Assert.Equal(times.OrderBy(t => t), times);
        Assert.Equal(RaceHelpers.FormatTime(IRDSStatistics.CurrentCar.fastestLapTime), times[0]);
        Assert.Contains(END + "RHSBestLapTimeEverText  text \"Personal Best: " + times[0] + "\"", screen);
        Assert.Contains(END + "TrackImage  image " + Prefs.Tracks.LastPlayedTrack, screen);

        host.Run("press " + END + "RestartGameButton");
        Assert.Equal(UIManager.UIScreen.LoadingScreen, UIManager.Instance.CurrentUIScreen);
        host.Wait(10);
        Assert.True(IRDSStatistics.canRace);

        // At half throttle the second lap beats the first of this race, not the last race's best.
        Throttle(host, 2);
        for (int i = 0; i < 1000 && !screen.Contains("CurrentLapText  text \"<color=#ffff00ff>3</color>"); i++)
        {
            host.Wait(0.1f);
            screen = host.Run("screen");
        }
        Assert.Matches(HUD + "LapTimeDeltaText  text \"-\\d", screen);
    }

    // A race against 3 AI ends on the places, names and best laps that came out of it; Close goes back to the
    // single-player page and Home's XP has grown by the place's XP.
    [Fact]
    public void RaceResultsListPlacesNamesAndBestLaps()
    {
        HostSession host = Race(3, 4);
        List<IRDSCarControllerAI> order = null;
        string[] bestLaps = null;
        IRDSStatistics.CurrentCar.onRaceEnd += () =>
        {
            order = TrackManager.Instance.IRDSStatisticsInstance.GetAllDriversList();
            bestLaps = order.Select(c => RaceHelpers.FormatTime(c.fastestLapTime)).ToArray();
        };
        string screen = Finish(host);
        Assert.Equal(new[] { "1", "2", "3", "4" }, Column(screen, "FinishPositionText"));
        Assert.Equal(order.Select(c => c == IRDSStatistics.CurrentCar ? Prefs.Settings.PlayerName : GameConstants.GetDriverData(c.GetDriverName()).RealName), Column(screen, "DriverNameText"));
        // The AI race on after the player's finish: a row shows the best lap at the finish or one set since.
        string[] shown = Column(screen, "BestLapTimeText");
        Assert.All(Enumerable.Range(0, 4), i => Assert.Contains(shown[i], new[] { bestLaps[i], RaceHelpers.FormatTime(order[i].fastestLapTime) }));
        uint xp = GameConstants.GetXpValueToGrant();

        host.Run("press " + END + "CloseGameButton");
        Assert.Equal(UIManager.UIScreen.SinglePlayer, UIManager.Instance.CurrentUIScreen);
        host.Run("press UIManager/BottomBarUI/MainBackgroundButton/Tabs/HomeScreenToggle");
        host.Wait(3);
        Assert.Contains("HomeScreenUI/ExpValueText  text \"" + xp + " / 50\"", host.Run("screen"));
    }

    // The XP of a place: 10, 8, 5, then 1 for any lower place; hot laps give 3 whatever the place.
    [Fact]
    public void XpByPlaceAndForHotLaps()
    {
        TestGame.Start();
        IRDSStatistics.CurrentCar = new GameObject("Car").AddComponent<IRDSCarControllerAI>();
        PlayerPreferencesManager.Instance.SetRaceMode(GameConstants.RaceType.SinglePlayer);
        uint[] xp = Enumerable.Range(1, 5).Select(place =>
        {
            IRDSStatistics.CurrentCar.racePosition = place;
            return GameConstants.GetXpValueToGrant();
        }).ToArray();
        Assert.Equal(new uint[] { 10, 8, 5, 1, 1 }, xp);
        PlayerPreferencesManager.Instance.SetRaceMode(GameConstants.RaceType.HotLaps);
        Assert.Equal(3u, GameConstants.GetXpValueToGrant());
    }

    // Statistics of the track and car: each race, its place (below 3rd counts as other), its laps, and the best lap
    // only when a lap was timed and it is faster.
    [Fact]
    public void StatisticsCountPlacesLapsAndKeepTheBestLap()
    {
        TestGame.Start();
        PlayerPreferencesManager.Instance.SetRaceMode(GameConstants.RaceType.SinglePlayer);
        IRDSStatistics.totalLaps = 5;
        PlayerStatisticsManager.Instance.AddStatistics(6, 20f);
        PlayerStatisticsManager.Instance.AddStatistics(1, 0f);
        PlayerStatisticsManager.Instance.AddStatistics(2, 25f);
        PlayerStatistics.TrackCarPlayedData details = PlayerStatisticsManager.Instance.GetDetailsFor();
        Assert.Equal(new[] { 1, 1, 0, 1 }, details.FinishingPlaces);
        Assert.Equal(3, details.RacesPerMode[(int)GameConstants.RaceType.SinglePlayer]);
        Assert.Equal(15, details.Laps);
        Assert.Equal(20f, details.BestTime);
    }

    // A player last of a full field: the HUD keeps the top 3 and the cars down to the player, the player in the last
    // row with the real place; the results list the AI in finishing order, then the player.
    [Fact]
    public void PlayerLastOfFullFieldKeepsRealPlace()
    {
        HostSession host = Race(8, 2);
        List<string> finishers = new List<string>();
        foreach (AIAPI ai in IRDSManagerFSGAssistant.Instance.OtherPlayers)
        {
            ai.CarControllerAiInstance.onRaceEnd += () => finishers.Add(ai.name);
        }
        host.Wait(30);
        string screen = host.Run("screen");
        Assert.Equal(new[] { "1", "2", "3", "5", "6", "7", "8", "9" }, Column(screen, "FinishPositionText"));
        Assert.Equal(Prefs.Settings.PlayerName, Column(screen, "DriverNameText").Last());

        screen = Finish(host, 5.5f);
        Assert.Equal(Enumerable.Range(1, 9).Select(p => p.ToString()), Column(screen, "FinishPositionText"));
        Assert.Equal(finishers.Append(Prefs.Settings.PlayerName), Column(screen, "DriverNameText"));
        Assert.Equal(9, IRDSStatistics.CurrentCar.racePosition);
    }
}
