/*
 * Checks the main menu in the running game: the home page on a first start, the top bar's settings
 * button and connection icon, and paging by tabs and arrow keys. Each test starts with
 * TestGame.Start and acts through host.Run commands such as press, slide, key and screen. The
 * asserts read either the screen dump's path-and-state lines or live objects found with
 * EngineHost.Find.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    private const string HOME = "UIManager/ScrollableMainMenu/MainBackgroundButton/HomeScreenUI/";
    private const string TABS = "UIManager/BottomBarUI/MainBackgroundButton/Tabs/";

    // Home shows the news once, the typed LED news, the XP level and the name; the prefs outlive a restart.
    [Fact]
    public void HomeShowsNewsOnceLedBoardAndExperience()
    {
        HostSession host = TestGame.Start();
        host.Wait(1);
        string screen = host.Run("screen");
        Assert.Contains(HOME + "NewsParentGameObject  image", screen);
        Assert.Contains(HOME + "ExpLevelText  text \"1\"", screen);
        Assert.Contains(HOME + "ExpValueText  text \"0 / 50\"", screen);
        Assert.Contains(HOME + "PlayerNameText  text \"" + PlayerPreferencesManager.Instance.Prefs.Settings.PlayerName + "\"", screen);
        Assert.DoesNotContain("StatsButton", screen);
        // An empty or missing match fails, because the lambda needs led.Length > 0; a partly typed
        // text passes when it is part of any '|'-separated news item.
        string led = Regex.Match(screen, "LedBoardText  text \"(.+)\"").Groups[1].Value;
        Assert.Contains(PlayFabManager.Instance.LEDNews.Split('|'), news => led.Length > 0 && news.Contains(led));

        host.Run("press " + TABS + "SinglePlayerToggle");
        host.Run("press UIManager/ScrollableMainMenu/MainBackgroundButton/HotLapsUI/RaceSettingsSelectionButton");
        host.Run("slide UIManager/RaceOptionsUI/MainBackgroundButton/SlidersLayoutElement/AIQuantitySlider 3");
        host.Run("quit");

        // Started on the folder named by GAME_DATA_DIR, the second session must see the first
        // one's saves: the news stays hidden and the AI quantity is still 3.
        host = TestGame.Start(Environment.GetEnvironmentVariable("GAME_DATA_DIR"));
        Assert.DoesNotContain("NewsParentGameObject", host.Run("screen"));
        Assert.Equal(3, PlayerPreferencesManager.Instance.Prefs.Tracks.AIQuantity);
    }

    // The settings button opens App settings; the connection icon blinks until the stand-in server answers.
    [Fact]
    public void TopBarOpensSettingsAndBlinksUntilServerAnswers()
    {
        HostSession host = TestGame.Start();
        Image wifi = EngineHost.Find("UIManager/TopBarUI/MainBackgroundButton/WifiIcon").GetComponent<Image>();
        float alpha = wifi.color.a;
        host.Wait(0.2f);
        Assert.True(wifi.gameObject.activeInHierarchy);
        // Alpha is read 0.2 s apart; the blink must change it and keep it between 0.5 and 0.9
        // while the icon is shown.
        Assert.NotEqual(alpha, wifi.color.a);
        Assert.InRange(wifi.color.a, 0.5f, 0.9f);

        host.Run("press UIManager/TopBarUI/MainBackgroundButton/AppSettingsButton");
        Assert.Equal(UIManager.UIScreen.AppSettingsScreen, UIManager.Instance.CurrentUIScreen);
        Assert.Contains("UIManager/AppSettingsUI/MainBackgroundButton/ApplyButton  button", host.Run("screen"));
        host.Run("press UIManager/AppSettingsUI/MainBackgroundButton/ApplyButton");
        Assert.Equal(UIManager.UIScreen.HomeScreen, UIManager.Instance.CurrentUIScreen);

        StandInServer server = new StandInServer();
        server.Start("127.0.0.1:0", "127.0.0.1:0", Path.Combine(Path.GetTempPath(), "menutests-submissions"));
        try
        {
            // The address is set only after the game is already running, so the icon is expected
            // to go without a restart.
            Environment.SetEnvironmentVariable("GAME_SERVER", server.GameEndPoint.ToString());
            // Runs up to 200 steps of 0.1 s game time, with a 20 ms real sleep in each so the
            // server can answer; the loop stops as soon as the icon is hidden.
            for (int i = 0; i < 200 && wifi.gameObject.activeInHierarchy; i++)
            {
                host.Wait(0.1f);
                Thread.Sleep(20);
            }
            Assert.False(wifi.gameObject.activeInHierarchy);
        }
        finally
        {
            server.Stop();
        }
    }

    // The tabs and the arrow keys move between the four pages; the parallax follows; the version label.
    [Fact]
    public void TabsAndArrowKeysMoveBetweenPages()
    {
        HostSession host = TestGame.Start();
        Assert.Contains("UIManager/BottomBarUI/MainBackgroundButton/AppVersionText  text \"V " + Application.version + "R\"", host.Run("screen"));
        Transform menu = EngineHost.Find("UIManager/ScrollableMainMenu").transform;
        Transform parallax = EngineHost.Find("UIManager/ParallaxUI/MainBackgroundButton/Parallax1").transform;

        // Each tab must select its screen, turn its toggle on and slide the menu to x = -800 times
        // the page's ScrollableMenu value; a value of 2, for example, gives -1600.
        foreach (string tab in new[] { "SinglePlayer", "MultiPlayerCreateRace", "CareerScreen", "HomeScreen" })
        {
            host.Run("press " + TABS + tab + "Toggle");
            host.Wait(1);
            Assert.Equal(tab, UIManager.Instance.CurrentUIScreen.ToString());
            Assert.Contains(TABS + tab + "Toggle  toggle on", host.Run("screen"));
            Assert.Equal(-800 * (int)Enum.Parse<GameConstants.ScrollableMenu>(tab), menu.localPosition.x, 1);
        }

        // The loop ends on HomeScreen, so this right arrow starts there and reaches SinglePlayer;
        // the parallax then sits at -650/3, about -216.7.
        host.Run("key RightArrow");
        host.Wait(1);
        Assert.Equal(UIManager.UIScreen.SinglePlayer, UIManager.Instance.CurrentUIScreen);
        string screen = host.Run("screen");
        Assert.Contains("HotLapsUI/StartRaceButtonText  text \"START RACE\"", screen);
        Assert.DoesNotContain("HomeScreenUI", screen);
        Assert.Equal(-650f / 3, parallax.localPosition.x, 1);
        host.Run("key RightArrow");
        host.Wait(1);
        Assert.Equal(UIManager.UIScreen.MultiPlayerCreateRace, UIManager.Instance.CurrentUIScreen);
        // Two left presses from MultiPlayerCreateRace go back past SinglePlayer to HomeScreen,
        // where the parallax returns to 0.
        host.Run("key LeftArrow");
        host.Wait(1);
        host.Run("key LeftArrow");
        host.Wait(1);
        Assert.Equal(UIManager.UIScreen.HomeScreen, UIManager.Instance.CurrentUIScreen);
        Assert.Equal(0, parallax.localPosition.x, 1);
    }
}
