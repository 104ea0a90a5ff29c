/*
 * Walks the single-player and settings screens of the running game: the car and track pickers,
 * race options, app settings and the customer-support form. Tests act through host.Run commands
 * and check either the screen dump's path-and-state lines or the game's singletons. The path
 * constants are stacked prefixes, so each control's path is its screen prefix plus its name. Tests
 * of saved settings quit and start again on the folder named by GAME_DATA_DIR, then read the same
 * screens. The support test also runs a StandInServer that stores each submitted form as a file in
 * its own folder.
 */
using System;
using System.IO;
using System.Threading;
using Unity.Notifications.Android;
using Xunit;

public class ScreenTests
{
    private const string PAGES = "UIManager/ScrollableMainMenu/MainBackgroundButton/";
    private const string HOT_LAPS = PAGES + "HotLapsUI/";
    private const string CARS = "UIManager/CarSelectionUI/MainBackgroundButton/";
    private const string TRACKS = "UIManager/TrackSelectionUI/MainBackgroundButton/";
    private const string OPTIONS = "UIManager/RaceOptionsUI/MainBackgroundButton/";
    private const string AI = OPTIONS + "SlidersLayoutElement/";
    private const string SETTINGS = "UIManager/AppSettingsUI/MainBackgroundButton/";
    private const string SUPPORT = SETTINGS + "CustomerSupportBackgroundScreen/";
    private const string FORM = SUPPORT + "CustomerSupportSendLogsScreen/";

    /// <summary>
    /// Every test that needs the Single-player page starts here; passing a data folder lets a test
    /// restart on an earlier session's saves.
    /// </summary>
    private static HostSession OpenSinglePlayer(string dataDir = null)
    {
        HostSession host = TestGame.Start(dataDir);
        host.Run("press UIManager/BottomBarUI/MainBackgroundButton/Tabs/SinglePlayerToggle");
        host.Wait(1);
        return host;
    }

    // The saved skin's bio per class, Next cycles skin and bio, Midgets + Apply shows that car on the Single-player page.
    [Fact]
    public void CarSelectionShowsSavedSkinBioAndAppliesCar()
    {
        HostSession host = OpenSinglePlayer();
        host.Run("press " + HOT_LAPS + "CarSelectionButton");
        // Two Next presses change the shown bio and store the new driver for WingedCar at once,
        // before any Apply.
        Assert.Contains(CARS + "DriverBioNameText  text \"Dirt Trackin\"", host.Run("screen"));
        host.Run("press " + CARS + "NextCarSkinButton");
        host.Run("press " + CARS + "NextCarSkinButton");
        Assert.Contains(CARS + "DriverBioNameText  text \"Bailey Jean\"", host.Run("screen"));
        Assert.Equal(GameConstants.Driver.Bailey_Jean, PlayerPreferencesManager.Instance.Prefs.Cars.GetDriverForCarType(GameConstants.CarTypes.WingedCar));

        // Switching class shows each class's own driver: the midget keeps the first bio while the
        // winged car keeps the one picked with Next.
        host.Run("press " + CARS + "CarToggleGroupComponent/MidgetCarToggle");
        Assert.Contains(CARS + "DriverBioNameText  text \"Dirt Trackin\"", host.Run("screen"));
        host.Run("press " + CARS + "CarToggleGroupComponent/WingedCarToggle");
        Assert.Contains(CARS + "DriverBioNameText  text \"Bailey Jean\"", host.Run("screen"));
        host.Run("press " + CARS + "CarToggleGroupComponent/MidgetCarToggle");
        host.Run("press " + CARS + "ApplyButton");
        Assert.Equal(UIManager.UIScreen.SinglePlayer, UIManager.Instance.CurrentUIScreen);
        Assert.Contains("UIManager/CarRenderTexture/CarPivot/MidgetCar  car model", host.Run("screen"));
    }

    // A track and a time of day picked show on the Single-player page.
    [Fact]
    public void TrackAndTimePickShowOnSinglePlayerPage()
    {
        HostSession host = OpenSinglePlayer();
        host.Run("press " + HOT_LAPS + "TrackSelectionButton");
        host.Run("press " + TRACKS + "TrackSelectionToggleGroup/ElbowsUpToggle");
        host.Run("press " + TRACKS + "TimeToggleGroup/NightTimeToggle");
        // Next moves one track on from ElbowsUp, and the asserts expect Floodplains with the night
        // time still kept.
        host.Run("press " + TRACKS + "NextTrackButton");
        host.Run("press " + TRACKS + "ApplyButton");
        string screen = host.Run("screen");
        Assert.Contains(HOT_LAPS + "PreferredTrackImage  image Floodplains", screen);
        Assert.Contains(HOT_LAPS + "PreferredRaceTimeImage  image NightTimeSprite", screen);
    }

    // Previous and Next stop at the first and the last track.
    [Fact]
    public void TrackButtonsStopAtTheEnds()
    {
        HostSession host = OpenSinglePlayer();
        host.Run("press " + HOT_LAPS + "TrackSelectionButton");
        host.Run("press " + TRACKS + "NextTrackButton");
        // No Apply is pressed, so LastPlayedTrack changes with the button press itself.
        Assert.Equal(GameConstants.Tracks.DownUnderSpeedway, PlayerPreferencesManager.Instance.Prefs.Tracks.LastPlayedTrack);
        host.Run("press " + TRACKS + "TrackSelectionToggleGroup/CushinPushinToggle");
        // Previous on CushinPushin changes neither the toggle nor the stored track, so
        // CushinPushin is where Previous stops.
        host.Run("press " + TRACKS + "PreviousTrackButton");
        Assert.Contains(TRACKS + "TrackSelectionToggleGroup/CushinPushinToggle  toggle on", host.Run("screen"));
        Assert.Equal(GameConstants.Tracks.CushinPushin, PlayerPreferencesManager.Instance.Prefs.Tracks.LastPlayedTrack);
    }

    // Laps snap to 5s, AI quantity and level, the control mode and its sensitivities; all survive a restart.
    [Fact]
    public void RaceOptionsChangeTextsAndSurviveRestart()
    {
        HostSession host = OpenSinglePlayer();
        host.Run("press " + HOT_LAPS + "RaceSettingsSelectionButton");
        // Laps snap to a multiple of 5: 7 shows 5 here, and 38 is read back as 40 after the
        // restart.
        host.Run("slide " + AI + "LapsSlider 7");
        Assert.Contains(AI + "NumberOfLapsText  text \"Laps: <color=#e9a70c>5</color>\"", host.Run("screen"));
        host.Run("slide " + AI + "LapsSlider 38");
        host.Run("slide " + AI + "AIQuantitySlider 3");
        // Three presses step the AI level to Insane, which the restart check reads from both its
        // text and its background sprite.
        for (int i = 0; i < 3; i++)
        {
            host.Run("press " + AI + "AILevelButton");
        }
        host.Run("press " + OPTIONS + "ControlsToggleGroup/TiltSteeringToggle");
        host.Run("slide " + OPTIONS + "TiltSensitivitySlider 0.7");
        host.Run("slide " + OPTIONS + "DeadZoneSensitivitySlider 1");
        // With tilt steering chosen, the arrow sensitivity slider stays at 1 in its 0.1 to 2 range
        // and is not interactable.
        Assert.Contains(OPTIONS + "ArrowSensitivitySlider  slider 1 [0.1..2] (not interactable)", host.Run("screen"));
        host.Run("quit");

        // Restarting on the same data folder must bring back every value set above.
        host = OpenSinglePlayer(Environment.GetEnvironmentVariable("GAME_DATA_DIR"));
        host.Run("press " + HOT_LAPS + "RaceSettingsSelectionButton");
        string screen = host.Run("screen");
        Assert.Contains(AI + "NumberOfLapsText  text \"Laps: <color=#e9a70c>40</color>\"", screen);
        Assert.Contains(AI + "AIQuantitySliderText  text \"AI Quantity: <color=#e9a70c>3</color>\"", screen);
        Assert.Contains(AI + "AILevelSliderText  text \"AI Level: <color=#e9a70c>Insane</color>\"", screen);
        Assert.Contains(AI + "AILevelBgImage  image AIBgInsaneSprite", screen);
        Assert.Contains(OPTIONS + "TiltSensitivitySliderText  text \"Sensitivity: 0.7\"", screen);
        Assert.Contains(OPTIONS + "DeadZoneSensitivitySliderText  text \"Dead Zone: 1 degree\"", screen);
        Assert.Contains(OPTIONS + "ControlsToggleGroup/TiltSteeringToggle  toggle on", screen);
    }

    // No AI opponents: the AI level controls go.
    [Fact]
    public void NoAIHidesTheAILevel()
    {
        HostSession host = OpenSinglePlayer();
        host.Run("press " + HOT_LAPS + "RaceSettingsSelectionButton");
        host.Run("slide " + AI + "AIQuantitySlider 0");
        string screen = host.Run("screen");
        Assert.Contains(AI + "AILevelButton  button (not interactable)", screen);
        // The trailing space limits the check to an object named exactly AILevelSlider, because in
        // the dump AILevelSliderText has a T at that place.
        Assert.DoesNotContain("AILevelSlider ", screen);
    }

    // Volumes on the mixer and kept, notifications, credits, logos, ID and version, name entry and back, Apply.
    [Fact]
    public void AppSettingsVolumesNotificationsCreditsLogosAndName()
    {
        HostSession host = TestGame.Start();
        host.Run("press UIManager/TopBarUI/MainBackgroundButton/AppSettingsButton");
        host.Run("slide " + SETTINGS + "SFXVolumeSlider 40");
        host.Run("press " + SETTINGS + "MusicVolumeButton");
        string screen = host.Run("screen");
        Assert.Contains(SETTINGS + "SFXVolumeSliderText  text \"SFX: <color=#e9a70c>40</color>\"", screen);
        Assert.Contains(SETTINGS + "MusicVolumeButton  image MusicOffSprite", screen);
        Assert.Contains(SETTINGS + "PlayFabID  text \"ID: " + PlayFabManager.Instance.PFID + "\"", screen);
        // The SFX slider at 40 puts the mixer's SFX parameter at -48, checked to three decimal
        // places.
        Assert.True(AudioManager.Instance.Mixer.GetFloat(GameConstants.SFX_PARAMETER_NAME, out float sfx));
        Assert.Equal(-48f, sfx, 3);

        // One notification is scheduled on a fresh start; turning the toggle off removes it, and
        // the off state is read back after the restart.
        Assert.Single(AndroidNotificationCenter.Scheduled);
        host.Run("press " + SETTINGS + "NotificationToggle");
        Assert.Empty(AndroidNotificationCenter.Scheduled);
        host.Run("press " + SETTINGS + "CreditsButton");
        host.Run("press " + SETTINGS + "CreditsGameObject/CreditsCloseButton");
        Assert.DoesNotContain("CreditsGameObject", host.Run("screen"));
        // Console output is captured only around the logo press, since opening the in-app browser
        // shows up as a printed line.
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        host.Run("press " + SETTINGS + "FSGLogoButton");
        Console.SetOut(console);
        Assert.Contains("in-app browser: http://www.studio-site.example/", printed.ToString());

        host.Run("press " + SETTINGS + "ChangeNameButton");
        Assert.Equal(UIManager.UIScreen.NameEntry, UIManager.Instance.CurrentUIScreen);
        host.Run("press UIManager/NameEntryUI/MainBackgroundButton/CloseButton");
        host.Run("press " + SETTINGS + "ApplyButton");
        Assert.Equal(UIManager.UIScreen.HomeScreen, UIManager.Instance.CurrentUIScreen);
        host.Run("quit");

        host = TestGame.Start(Environment.GetEnvironmentVariable("GAME_DATA_DIR"));
        host.Run("press UIManager/TopBarUI/MainBackgroundButton/AppSettingsButton");
        screen = host.Run("screen");
        Assert.Contains(SETTINGS + "SFXVolumeSliderText  text \"SFX: <color=#e9a70c>40</color>\"", screen);
        Assert.Contains(SETTINGS + "NotificationToggle  toggle off", screen);
    }

    /// <summary>
    /// Presses Submit, then polls the screen until the marker appears, for at most 200 steps of 0.1
    /// s game time plus a 10 ms real sleep each; it asserts nothing, so the caller checks the
    /// result.
    /// </summary>
    private static void Submit(HostSession host, string marker)
    {
        host.Run("press " + FORM + "CustomerSupportSubmitButton");
        for (int i = 0; i < 200 && host.Run("screen").IndexOf(marker, StringComparison.Ordinal) < 0; i++)
        {
            host.Wait(0.1f);
            Thread.Sleep(10);
        }
    }

    // The form arrives in the server's folder as the code builds it; Send Logs waits 15 s; a stopped server gives the error panel.
    [Fact]
    public void SupportFormArrivesAtServerThenErrorWhenStopped()
    {
        // Each run gets a fresh folder, so Assert.Single below sees only this run's form.
        string dir = Path.Combine(Path.GetTempPath(), "screentests-" + Guid.NewGuid().ToString("N"));
        StandInServer server = new StandInServer();
        server.Start("127.0.0.1:0", "127.0.0.1:0", dir);
        try
        {
            // This is set before TestGame.Start so the game sends its logs to this server; the
            // finally block clears it.
            Environment.SetEnvironmentVariable("LOG_SERVICE_ADDRESS", server.LogEndPoint.ToString());
            HostSession host = TestGame.Start();
            host.Run("press UIManager/TopBarUI/MainBackgroundButton/AppSettingsButton");
            host.Run("press " + SETTINGS + "SendLogsButton");
            // Reason option 1 and feature option 2 together show in the subject as 'Question -
            // Career'.
            host.Run("pick " + FORM + "CustomerSupportReasonDropdown 1");
            host.Run("pick " + FORM + "CustomerSupportFeatureDropdown 2");
            host.Run("type " + FORM + "CustomerSupportEmailField player@example.com");
            host.Run("type " + FORM + "CustomerSupportCommentsField The lap counter froze");
            Submit(host, "SuccessSendCloseButton");
            Assert.Contains(SETTINGS + "SendLogsButton  button (not interactable)", host.Run("screen"));
            string sent = File.ReadAllText(Assert.Single(Directory.GetFiles(dir)));
            // Subject and body are matched as JSON text, so line breaks appear as \n escapes and
            // the comment is wrapped in single quotes.
            Assert.Contains("\"subject\":\"[DT-SC Logs - v" + UnityEngine.Application.version + "] - '" + ApplicationManager.Instance.DeviceName + "' 'Question - Career'\"", sent);
            Assert.Contains("\"body\":\"Contact Email:\\nplayer@example.com\\n\\nComment:\\n'The lap counter froze'\"", sent);
            // The sent text also carries the game's log, including the line written when settings
            // opened.
            Assert.Contains("Showing UI: AppSettingsScreen", sent);

            host.Run("press " + SUPPORT + "CustomerSupportOnSuccessBackground/SuccessSendCloseButton");
            // Fifteen seconds of game time unlock Send Logs again, so the second form can be
            // opened.
            host.Wait(15);
            // Closed before it is sent, the form still goes as it was submitted.
            host.Run("press " + SETTINGS + "SendLogsButton");
            host.Run("type " + FORM + "CustomerSupportCommentsField Closed too soon");
            host.Run("press " + FORM + "CustomerSupportSubmitButton");
            host.Run("press " + SUPPORT + "CloseCSBackgroundButton");
            // The button locking again within 5 s is taken as the sign that the early-closed form
            // was sent; the file check follows.
            Peer.Until(host, () => host.Run("screen").Contains(SETTINGS + "SendLogsButton  button (not interactable)"), 5);
            Assert.Contains(Directory.GetFiles(dir), file => File.ReadAllText(file).Contains("Comment:\\n'Closed too soon'"));
            // Waits one second past the lock so Send Logs can be pressed once more; with the
            // server stopped, Submit then waits for the error panel instead.
            host.Wait(16);
            server.Stop();
            host.Run("press " + SETTINGS + "SendLogsButton");
            Submit(host, "FailedSendCloseButton");
            Assert.Contains(SUPPORT + "CustomerSupportOnErrorBackground/FailedSendCloseButton  button", host.Run("screen"));
        }
        finally
        {
            // Stopped here as well, so the server goes even when an assert fails before the stop
            // above; clearing the address keeps later tests off this server.
            server.Stop();
            Environment.SetEnvironmentVariable("LOG_SERVICE_ADDRESS", null);
        }
    }
}
