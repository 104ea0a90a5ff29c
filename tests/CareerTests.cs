using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static GameConstants;

// The career: races of a series from the career page, the series' end, the reset.
public class CareerTests
{
    private const string PAGE = "UIManager/ScrollableMainMenu/MainBackgroundButton/CareerUI/";
    private const string WARNING = "UIManager/GenericWarningUI/MainBackgroundButton/";
    private const string RESET = "press UIManager/AppSettingsUI/MainBackgroundButton/RestartCareerButton";
    private static readonly int[] POINTS = { 10, 8, 7, 6, 5, 4, 3, 2, 1 };

    private readonly string _dir = Path.Combine(Path.GetTempPath(), "careertests-" + Guid.NewGuid().ToString("N"));

    private static string Status(string series, int race)
    {
        return PAGE + "RaceStatusText  text \"USA - <color=#FFFFFF>" + series + "</color>     RACE <size=16><color=#FFFFFF>" + race
            + "</color> / <color=#FFFFFF>12</color></size>\"";
    }

    private static string OpenPage(HostSession host)
    {
        host.Run("press UIManager/BottomBarUI/MainBackgroundButton/Tabs/CareerScreenToggle");
        host.Wait(1);
        return host.Run("screen");
    }

    // The standings rows in the page's order: name, points, rank.
    private static List<(string Name, int Points, int Rank)> Rows(string screen)
    {
        return Regex.Matches(screen, "/DriverNameText  text \"(.*)\"\n.*\n.*/FinishPositionText  text \"(\\d+)\"\n.*/RankingPositionText  text \"(\\d)\"")
            .Select(m => (m.Groups[1].Value, int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value))).ToList();
    }

    // The next career race at full throttle; returns the finishing order as the race ends (the player's name is "").
    private static List<string> Race(HostSession host)
    {
        host.Run("press " + PAGE + "NextCareerRaceButton");
        host.Wait(12);
        for (int i = 0; i < 4; i++)
        {
            host.Run("key UpArrow");
            host.Wait(0.1f);
        }
        for (int i = 0; i < 9000 && UIManager.Instance.CurrentUIScreen != UIManager.UIScreen.EndOfGameCareer; i++)
        {
            host.Wait(HostSession.FRAME_TIME);
        }
        return TrackManager.Instance.IRDSStatisticsInstance.GetAllDriversList().Select(c => c.GetComponent<PlayerAPI>() != null ? "" : c.name).ToList();
    }

    // A save at the series' last race, the player with the given points, the others with 50; on the career page.
    private HostSession LastRace(CareerSeries series, int playerPoints)
    {
        TestGame.Start(_dir);
        CareerStageData stage = new CareerStageData();
        stage.InitSeries(series);
        foreach (string name in stage.CareerSeriesDriversAndScore.Keys.ToList())
        {
            stage.CareerSeriesDriversAndScore[name] = name == "(Player)" ? playerPoints : 50;
        }
        PlayerPrefs.SetString("CareerStatus", PlayerCareerStatusData.SerializeToJson(new PlayerCareerStatusData { SeriesId = series, RaceSeriesIndex = "11" }));
        PlayerPrefs.SetString("CareerStage" + series, CareerStageData.SerializeToJson(stage));
        PlayerPrefs.Save();
        HostSession host = TestGame.Start(_dir);
        OpenPage(host);
        return host;
    }

    // A new career is at race 1 of Midgets Easy on Cushin Pushin; two races in the midget car against the series'
    // roster add the points of their finishing orders (the winner's row counts up "+10"), the rows take their ranks and
    // the page moves on to race 3 on Elbows Up; a restart shows the same page.
    [Fact]
    public void TwoCareerRacesScoreTheirFinishingOrders()
    {
        HostSession host = TestGame.Start(_dir);
        string page = OpenPage(host);
        Assert.Contains(Status("Midgets Easy", 1), page);
        Assert.Contains(PAGE + "RaceTrackImage  image CushinPushin", page);
        Assert.Contains(PAGE + "DotsFillImage  image fill 0\n", page);
        Assert.Contains(PAGE + "MapParentGameObject/CushinPushinMapElement/GlowImage", page);
        Assert.Contains(PAGE + "USAFlagCanvasGroup  image", page);
        Assert.DoesNotContain("AustraliaFlag", page);
        Assert.DoesNotContain("Timer", page);
        Dictionary<string, int> points = Rows(page).ToDictionary(r => r.Name, r => r.Points);
        Assert.Equal(new int[9], points.Values);

        for (int race = 0; race < 2; race++)
        {
            List<string> order = Race(host);
            Assert.Equal("MidgetCar", ApplicationManager.Instance.IRDSLoader.selectedCar);
            Assert.Equal(points.Keys.OrderBy(n => n), order.OrderBy(n => n));
            for (int i = 0; i < order.Count; i++)
            {
                points[order[i]] += POINTS[i];
            }
            host.Wait(8);
            string screen = host.Run("screen");
            Assert.Matches("DriverNameText  text \"" + order[0] + "\"\n.*PointDeltaText  text \"<size=11>\\+</size>10\"", screen);
            Assert.Contains(PAGE + "NextCareerRaceButton  button (not interactable)", screen);
            host.Wait(16);
            Assert.Equal(UIManager.UIScreen.CareerScreen, UIManager.Instance.CurrentUIScreen);
        }
        page = host.Run("screen");
        Assert.Equal(points.OrderByDescending(p => p.Value).Select((p, i) => (p.Value, i + 1)), Rows(page).Select(r => (points[r.Name], r.Rank)));
        Assert.Equal(points.Values.OrderByDescending(p => p), Rows(page).Select(r => r.Points));
        Assert.Contains(Status("Midgets Easy", 3), page);
        Assert.Contains(PAGE + "RaceTrackImage  image ElbowsUp", page);
        Assert.Contains(PAGE + "DotsFillImage  image fill 0.43", page);
        Assert.Contains(PAGE + "NextCareerRaceButton  button\n", page);

        host = TestGame.Start(_dir);
        // The same page, but for the alpha of the current race's pulsing glow.
        Func<string, IEnumerable<string>> lines = screen => screen.Split('\n').Where(l => l.Contains(PAGE)).Select(l => Regex.Replace(l, " alpha [\\d.]+$", ""));
        Assert.Equal(lines(page), lines(OpenPage(host)));
    }

    // A career race in the series' midget car, with the winged car preferred, is recorded under the midget car.
    [Fact]
    public void CareerRaceIsRecordedUnderItsSeriesCar()
    {
        HostSession host = TestGame.Start(_dir);
        PlayerPreferencesManager.Instance.SetNumberOfLaps(1);
        OpenPage(host);
        Race(host);
        PlayerStatistics.TrackCarPlayedData details = PlayerStatisticsManager.Instance.Statistics.TrackCarsPlayed.Single();
        Assert.Equal((Tracks.CushinPushin, CarTypes.MidgetCar), (details.Track, details.Car));
        Assert.Equal(IRDSStatistics.CurrentCar.fastestLapTime, details.BestTime);
    }

    // At a series' end the leader gets 100 XP and the completed-series panel (its close button after 3 s), then the
    // next series at race 1; anyone behind gets the failed-series warning and the series again from race 1.
    [Fact]
    public void SeriesEndPassesTheLeaderOnAndFailsTheRest()
    {
        foreach (bool leader in new[] { true, false })
        {
            HostSession host = LastRace(CareerSeries.MidgetCarEasy, leader ? 100 : 39);
            int xp = ExperienceManager.Instance.CurrentExp;
            Race(host);
            Assert.Equal(xp + (leader ? 100 : 0) + GetXpValueToGrant(), ExperienceManager.Instance.CurrentExp);
            host.Wait(15.5f);
            string screen = host.Run("screen");
            Assert.Equal(leader, screen.Contains(PAGE + "CompletedCareerSeriesGo  image"));
            Assert.DoesNotContain("CompletedCareerCloseButton", screen);
            Assert.Equal(!leader, screen.Contains(WARNING + "TitleText  text \"Failed Career Series\""));
            Assert.Equal(!leader, screen.Contains(WARNING + "CentreText  text \"You need to finish first to proceed to the next career series.  \\nBest of luck!\""));
            host.Wait(3);
            host.Run("press " + (leader ? PAGE + "CompletedCareerSeriesGo/CompletedCareerCloseButton" : WARNING + "CloseButton"));
            host.Wait(1);
            string page = host.Run("screen");
            Assert.Contains(Status(leader ? "Midgets Medium" : "Midgets Easy", 1), page);
            Assert.Equal(new int[9], Rows(page).Select(r => r.Points));
        }
    }

    // Winning the last series completes the career (250 XP more): "You've completed career mode!", completed once,
    // no race button and no map pin, also after a restart.
    [Fact]
    public void LastSeriesWonCompletesTheCareer()
    {
        HostSession host = LastRace(CareerSeries.WingedCarHard, 100);
        int xp = ExperienceManager.Instance.CurrentExp;
        Race(host);
        Assert.Equal(xp + 100 + 250 + GetXpValueToGrant(), ExperienceManager.Instance.CurrentExp);
        host.Wait(18.5f);
        host.Run("press " + PAGE + "CompletedCareerSeriesGo/CompletedCareerCloseButton");
        host.Wait(1);
        string page = host.Run("screen");
        foreach (string shown in new[] { page, OpenPage(TestGame.Start(_dir)) })
        {
            Assert.Contains(PAGE + "RaceStatusText  text \"You've completed career mode!\"", shown);
            Assert.Contains(PAGE + "TimesCompletedCareerText  text \"Career completed 1 time.\"", shown);
            Assert.Contains(PAGE + "NextCareerRaceButton  button (not interactable)", shown);
            Assert.DoesNotContain("MapElement", shown);
        }
    }

    // App settings' restart-career button asks first; No keeps the progress, Yes brings the career back to race 1
    // of the first series at 0 points, also after a restart. Not logged in (a banned account is refused), Yes is off.
    [Fact]
    public void ResetBringsTheCareerBackToItsStart()
    {
        HostSession host = LastRace(CareerSeries.MidgetCarMedium, 30);
        foreach (string answer in new[] { "NoButton", "YesButton" })
        {
            host.Run("press UIManager/TopBarUI/MainBackgroundButton/AppSettingsButton");
            host.Run(RESET);
            string screen = host.Run("screen");
            Assert.Contains(WARNING + "TitleText  text \"Reset Career Progress?\"", screen);
            Assert.Contains(WARNING + "CentreText  text \"This cannot be undone.\"", screen);
            Assert.Contains(WARNING + "NoButton  button\n", screen);
            Assert.Contains(WARNING + "YesButton  button\n", screen);
            host.Run("press " + WARNING + answer);
            host.Wait(1);
            bool yes = answer == "YesButton";
            Assert.Equal(yes ? UIManager.UIScreen.CareerScreen : UIManager.UIScreen.HomeScreen, UIManager.Instance.CurrentUIScreen);
            Assert.Equal(yes ? CareerSeries.MidgetCarEasy : CareerSeries.MidgetCarMedium, CareerModeManager.Instance.PlayerCareerStatusDataInstance.SeriesId);
        }

        string store = Path.Combine(_dir, "services.json");
        JObject data = JObject.Parse(File.ReadAllText(store));
        data["Accounts"][PlayFabManager.Instance.PFID]["Banned"] = true;
        File.WriteAllText(store, data.ToString());
        host = TestGame.Start(_dir, screen: UIManager.UIScreen.BannedWarningScreen);
        host.Run("press " + WARNING + "CloseButton");
        string page = OpenPage(host);
        Assert.Contains(Status("Midgets Easy", 1), page);
        Assert.Equal(new int[9], Rows(page).Select(r => r.Points));
        host.Run("press UIManager/TopBarUI/MainBackgroundButton/AppSettingsButton");
        host.Run(RESET);
        Assert.Contains(WARNING + "YesButton  button (not interactable)", host.Run("screen"));
    }
}
