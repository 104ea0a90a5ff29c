// The bootstrap scene: the managers, the event system, and UIManager with every screen below it as UIManager.Awake finds them.
using System;
using System.Collections.Generic;
using System.Reflection;
using FSG.CF2FSG;
using FSG.Log;
using FSG.Util.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static GameConstants;

public static partial class Scenes
{
    // Awake order: the preferences first, since the others read them.
    private static readonly Type[] MANAGERS =
    {
        typeof(PlayerPreferencesManager), typeof(ApplicationManager), typeof(AudioManager), typeof(AnalyticsManager),
        typeof(ExperienceManager), typeof(PlayerStatisticsManager), typeof(InputManager), typeof(CF2FSGManager),
        typeof(PlayFabManager), typeof(FacebookManager), typeof(LeaderboardManager), typeof(PhotonManager),
        typeof(CareerModeManager), typeof(LocalNotificationManager),
        typeof(RateAppManager), typeof(FSGDebugManager), typeof(AutoTextTyper), typeof(InternetReachabilityVerifier),
    };

    /// <summary>
    /// Read once, while BuildBootstrap runs, so it must be set before the bootstrap scene is built;
    /// when false, no BotController object exists at all.
    /// </summary>
    public static bool WithBot;

    /// <summary>
    /// Enum.GetValues gives the values in ascending order, so every list built from these arrays
    /// (toggles, filters, map elements, car renderers) follows that order. The same array instances
    /// are handed to several screens.
    /// </summary>
    private static readonly Tracks[] TRACKS = (Tracks[])Enum.GetValues(typeof(Tracks));
    private static readonly CarTypes[] CARS = (CarTypes[])Enum.GetValues(typeof(CarTypes));

    /// <summary>
    /// Builds in a fixed order: the event system and managers, the optional bot, UIManager with
    /// each screen and its named parts, then a reflection pass that adds objects for the public
    /// fields still unset, and last a posted callback that turns off idle panels. The reflection
    /// pass comes after the explicit parts because Part looks a name up before making it, so an
    /// object already built under that name is reused rather than duplicated.
    /// </summary>
    private static void BuildBootstrap()
    {
        // With a null parent, both the DontDestroy object and the EventSystem on it sit at the
        // scene root.
        Add<DontDestroy>(null, "EventSystem").gameObject.AddComponent<EventSystem>();
        GameObject managers = Child(null, "Managers");
        managers.AddComponent<DontDestroy>();
        // One child per manager, added in MANAGERS order, so PlayerPreferencesManager is added
        // before the rest.
        foreach (Type manager in MANAGERS)
        {
            // Each child is named after its type, so the following Part lookup by
            // nameof(PhotonManager) finds this same object and puts the PhotonView beside
            // PhotonManager; that lookup has to come after this loop.
            Child(managers, manager.Name).AddComponent(manager);
        }
        // The race messages go through PhotonManager's scene view, the same on every player's game.
        Part<PhotonView>(managers.transform, nameof(PhotonManager)).viewID = 1;
        // The bot's names come from a TextAsset resource called BotNames; Resources.Load gives
        // null when no such asset exists.
        if (WithBot)
        {
            Child(managers, "BotController").AddComponent<BotController>().BotNamesTextAsset = Resources.Load<TextAsset>("BotNames");
        }

        // u is the UIManager's object and the parent of every screen below.
        UIManager ui = Add<UIManager>(null, "UIManager");
        GameObject u = ui.gameObject;

        AddScreen<TopBarUI>(u);
        AddScreen<ScrollableMainMenu>(u);
        AddScreen<ParallaxUI>(u);
        // Kept in a local because its Tabs group gets one toggle per menu page just after.
        BottomBarUI bottomBar = AddScreen<BottomBarUI>(u);
        // bottomBar's panel is on, so a newly made Tabs object goes under its MainBackgroundButton
        // rather than beside it.
        ToggleGroup tabs = Part<ToggleGroup>(bottomBar, "Tabs");
        foreach (ScrollableMenu menu in Enum.GetValues(typeof(ScrollableMenu)))
        {
            // The toggle name is built from the enum value, for example HomeScreenToggle, and only
            // HomeScreen starts on.
            Tab<BottomBarElement>(tabs, menu + "Toggle", menu == ScrollableMenu.HomeScreen).ScrollableMenuInstance = menu;
        }

        // The four pages of the scrollable menu (their Start moves them below it) show their content at all times.
        HomeScreenUI home = AddScreen<HomeScreenUI>(u, false);
        // home was added with its panel off, so Part makes its parts directly under the screen
        // object, not under the inactive MainBackgroundButton.
        Part<Animator>(home, "StatsButton");
        ui.NewsParentGameObject = Part<Image>(home, "NewsParentGameObject").gameObject;
        // The news parent is made with an Image and then switched off.
        ui.NewsParentGameObject.SetActive(false);
        HotLapsUI hotLaps = AddScreen<HotLapsUI>(u, false);
        // A glow runs round the corners of the start button.
        Example startGlow = Part<Example>(hotLaps, "StartRaceButton");
        // The glow's background Image goes on the button object itself, the one Part just made or
        // found.
        startGlow.BgImage = startGlow.gameObject.AddComponent<Image>();
        MultiplayerUI multiplayer = AddScreen<MultiplayerUI>(u, false);
        // The lobby is added under the multiplayer screen's object, not its panel, and keeps its
        // own panel on.
        AddScreen<MultiPlayerLobbyUI>(multiplayer.gameObject).LobbyElementPrefab = Prefab<LobbyElementHandler>();
        MultiPlayerCreateRaceUI createRace = AddScreen<MultiPlayerCreateRaceUI>(multiplayer.gameObject);
        // Track and car toggles use the default settings, so the first value of each enum starts
        // on.
        TrackToggles(Part<ToggleGroup>(createRace, "TrackToggleGroup"));
        CarToggles(Part<ToggleGroup>(createRace, "CarToggleGroup"));
        ToggleGroup times = Part<ToggleGroup>(createRace, "TimeOfDayToggleGroup");
        foreach (DayNight time in Enum.GetValues(typeof(DayNight)))
        {
            // One toggle per DayNight value, named like DayToggle; only Day starts on.
            MakeToggle(times, time + "Toggle", time == DayNight.Day).gameObject.AddComponent<TimeTag>().Time = time;
        }
        MultiPlayerFiltersUI filters = AddScreen<MultiPlayerFiltersUI>(multiplayer.gameObject);
        // The same TRACKS array is given to the leaderboards below.
        filters.TracksToFilter = TRACKS;
        // The track filter row is a prefab, while each car gets its own filter object in the
        // scene.
        filters.TrackElementPrefab = Filter(Prefab<FilterTrackElementHandler>());
        foreach (CarTypes car in CARS)
        {
            // ScrollViewParent is made on the first pass and found by name on the later ones, so
            // every car filter shares one parent.
            Filter(Part<FilterCarElementHandler>(Part<Transform>(filters, "ScrollViewParent"), car + "Filter")).CarType = car;
        }
        Filter(Part<FilterPasswordElementHandler>(Part<Transform>(filters, "ScrollViewParent"), "PasswordFilter"));
        MultiPlayerBottomBarUI multiplayerBar = AddScreen<MultiPlayerBottomBarUI>(multiplayer.gameObject);
        ToggleGroup multiplayerTabs = Part<ToggleGroup>(multiplayerBar, "Tabs");
        foreach (MultiPlayerBarElement.MultiPlayerBarAction action in Enum.GetValues(typeof(MultiPlayerBarElement.MultiPlayerBarAction)))
        {
            // Only the action whose value is 0 starts on. If no action has that value, no tab
            // starts on.
            Tab<MultiPlayerBarElement>(multiplayerTabs, action + "Toggle", action == 0).Action = action;
        }
        CareerUI career = AddScreen<CareerUI>(u, false);
        // Nine rows, CareerRankingUIElement1 to CareerRankingUIElement9, each given a background
        // Image and an outlined DriverNameText by Row.
        career.CareerPositionElements = Rows<CareerRankingUIElement>(career, "CareerRankingsVerticalLayoutGroup", 9, Row);
        // The spinner's hand turns on its background; the flags and the completed-series panel are pictures.
        career.TimerFgImage = Part<Image>(Part<Image>(career, "TimerBgImage"), "TimerFgImage");
        // The career panel is off, so these pictures sit directly under the career object. A later
        // Part call on AustraliaFlagCanvasGroup finds that same object and adds a CanvasGroup to
        // it.
        foreach (string picture in new[] { "USAFlagCanvasGroup", "AustraliaFlagCanvasGroup", "CompletedCareerSeriesGo" }) Part<Image>(career, picture);
        // The map starts in the USA.
        Part<CanvasGroup>(career, "AustraliaFlagCanvasGroup").alpha = 0;
        // Elements come in TRACKS order, so element i belongs to the track at index i.
        career.CareerMapRaceElements = Array.ConvertAll(TRACKS, track =>
        {
            // MapParentGameObject is made once and found again for each later track, so all map
            // elements share it.
            CareerMapRaceElement element = Part<CareerMapRaceElement>(Part<Transform>(career, "MapParentGameObject"), track + "MapElement");
            element.gameObject.AddComponent<Animator>();
            // The current race's glow pulses.
            element.GlowImage = Part<Image>(element, "GlowImage");
            // Part is scoped to this element, so each element gets its own GlowImage, even though
            // all of them use the same name.
            element.GlowImage.gameObject.AddComponent<SimpleGlowPingPong>().ImageToModifyAlpha = element.GlowImage;
            element.CareerTrack = track;
            return element;
        });
        // The completed-series panel and its close button are made, then the panel is switched
        // off.
        Hidden(career, "CompletedCareerSeriesGo", "CompletedCareerCloseButton");
        UIScreen[] pages = { home, hotLaps, multiplayer, career };
        // For example, career is index 3 and sits at x = 2400, three scrolls of -800 from home.
        for (int i = 0; i < pages.Length; i++)
        {
            // Page N sits N page widths to the right; the menu scrolls by -800 a page.
            pages[i].transform.localPosition = new Vector3(800 * i, 0, 0);
        }

        // Car selection turns its preferred car's toggle on when it opens, a change that shows the driver, so none starts on.
        ToggleGroup carSelection = Part<ToggleGroup>(AddScreen<CarSelectionUI>(u), "CarToggleGroupComponent");
        // This lets the group stay with no toggle on, which the next call relies on.
        carSelection.allowSwitchOff = true;
        // firstOn is false, so every car toggle starts off.
        CarToggles(carSelection, false);
        TrackSelectionUI trackSelection = AddScreen<TrackSelectionUI>(u);
        TrackToggles(Part<ToggleGroup>(trackSelection, "TrackSelectionToggleGroup"));
        ToggleGroup dayTimes = Part<ToggleGroup>(trackSelection, "TimeToggleGroup");
        // Only these three times of day are offered here, in this order.
        foreach (DayNight time in new[] { DayNight.Day, DayNight.SunSet, DayNight.Night })
        {
            // SunSet is spelled Sunset in the object name, giving SunsetTimeToggle; the other
            // values use their enum name, for example DayTimeToggle.
            MakeToggle(dayTimes, (time == DayNight.SunSet ? "Sunset" : time.ToString()) + "TimeToggle", time == DayNight.Day).gameObject.AddComponent<TimeTag>().Time = time;
        }

        LoadingScreenUI loading = AddScreen<LoadingScreenUI>(u);
        // Creates the scroll view and its content parent, which the reflection pass further down
        // then finds by name instead of making again.
        Part<Transform>(Part<ScrollRect>(loading, "MultiplayerScrollRect"), "MultiplayerScrollViewContentParent");
        loading.MultiplayerHandlerPrefab = Prefab<LoadingScreenElementHandler>();
        // The Outline is added to the prefab's NameText child, so every copy made from the prefab
        // carries it.
        Part<Outline>(loading.MultiplayerHandlerPrefab, "NameText");

        InGameScreenUI inGame = AddScreen<InGameScreenUI>(u);
        // Eight position rows, InGamePositionElement1 to InGamePositionElement8, each set up by
        // Row.
        inGame.InGamePositionElements = Rows<InGamePositionElement>(inGame, "Positions", 8, Row);
        // The sprites are blank and only named, in countdown order: Countdown3, Countdown2,
        // Countdown1, CountdownGo.
        inGame.CountdownSprites = Array.ConvertAll(new[] { "3", "2", "1", "Go" }, n => new Sprite { name = "Countdown" + n });
        TrackerManager trackers = inGame.TrackerManagerInstance = Part<TrackerManager>(inGame, "TrackerManager");
        trackers.TrackerOHDTemplate = Prefab<TrackerOHD>();
        trackers.TrackerOHDTemplate.gameObject.AddComponent<CanvasGroup>();
        // Wing order is left, then right.
        trackers.TrackerOHDTemplate.ArrowWingsRectTransforms = new[] { Part<RectTransform>(trackers.TrackerOHDTemplate, "LeftWing"), Part<RectTransform>(trackers.TrackerOHDTemplate, "RightWing") };
        // Alpha falls linearly from 1 at key time 0 to 0 at key time 100, so at 50 it is 0.5.
        trackers.AlphaFalloffCurve = AnimationCurve.Linear(0f, 1f, 100f, 0f);
        // The offset rises from 1 to 2 over the same span, so at 50 it is 1.5.
        trackers.YOffsetByDistanceCurve = AnimationCurve.Linear(0f, 1f, 100f, 2f);

        RaceOptionsUI raceOptions = AddScreen<RaceOptionsUI>(u);
        ToggleGroup controls = Part<ToggleGroup>(raceOptions, "ControlsToggleGroup");
        // Modes come in ControlMode order, and the mode whose value is 0 starts on.
        raceOptions.InputControlModes = Array.ConvertAll((ControlMode[])Enum.GetValues(typeof(ControlMode)), mode =>
        {
            InputControlMode control = MakeToggle(controls, mode + "Toggle", mode == 0).gameObject.AddComponent<InputControlMode>();
            // The toggle is taken back from the same object that MakeToggle returned.
            control.InputControlModeToggle = control.GetComponent<Toggle>();
            control.ControlModeInstance = mode;
            return control;
        });
        foreach (string name in new[] { "DeadZoneSensitivitySlider", "TiltSensitivitySlider", "ArrowSensitivitySlider", "SteeringSensitivitySlider" })
        {
            Part<CanvasGroup>(raceOptions, name);
            // Part<Transform>(raceOptions, name) finds the object that already holds the Slider,
            // so Handle is made as its child.
            Part<Slider>(raceOptions, name).handleRect = Part<RectTransform>(Part<Transform>(raceOptions, name), "Handle");
        }
        Transform aiBlock = Part<Transform>(raceOptions, "SlidersLayoutElement");
        foreach (string name in new[] { "LapsSlider", "NumberOfLapsText", "AILevelButton", "AILevelSliderText", "AIQuantityButton", "AIQuantitySliderText" })
        {
            // These objects are placed inside the sliders block, so the reflection pass finds them
            // there by name instead of making them under the panel.
            Part<Transform>(aiBlock, name);
        }
        // The range is 0 to the number of AIDifficulty names minus one, in whole steps. For
        // example, four names give 0 to 3.
        SetRange(Part<Slider>(aiBlock, "AILevelSlider"), Enum.GetNames(typeof(AIDifficulty)).Length - 1);
        // Whole numbers from 0 to 8.
        SetRange(Part<Slider>(aiBlock, "AIQuantitySlider"), 8);
        // The pulsing effect sits on the AI level background image.
        raceOptions.AlphaPingPongForInsane = Part<Image>(aiBlock, "AILevelBgImage").gameObject.AddComponent<AlphaPingPong>();

        EndOfGameUI endOfGame = AddScreen<EndOfGameUI>(u);
        Transform mainBg = Part<Transform>(endOfGame, "MainBg");
        // Each results block gets its own row parent: 5 hot-lap rows, then 9 single-player rows,
        // then 15 multiplayer rows.
        endOfGame.HotLapsResultElements = Rows<HotLapsResultElement>(Part<Transform>(mainBg, "HotLapsEndOfRaceBgGo"), "Laps", 5);
        endOfGame.SinglePlayerResultElements = Rows<SinglePlayerResultElement>(Part<Transform>(mainBg, "SinglePlayerEndOfRaceBgGo"), "Results", 9);
        endOfGame.MultiPlayerResultElements = Rows<MultiPlayerResultElement>(Part<Transform>(mainBg, "MultiPlayerEndOfRaceBgGo"), "Results", 15, row =>
        {
            // Part is scoped to the row, so each row gets its own outlined DriverNameText.
            row.DriverNameTextOutline = Part<Outline>(row, "DriverNameText");
            row.CanvasGroupInstance = row.gameObject.AddComponent<CanvasGroup>();
            // A row shows once a result is set on it.
            row.gameObject.SetActive(false);
        });
        // Creates the not-enough-players panel with its two buttons, then switches the panel off.
        Hidden(endOfGame, "NotEnoughPlayersGo", "NotEnoughPlayersBgButton", "NotEnoughPlayersCloseButton");

        foreach (Type screen in new[] { typeof(NameEntryUI), typeof(VersionErrorUI), typeof(LinkErrorUI), typeof(PasswordEntryUI), typeof(StatisticsUI), typeof(GenericWarningUI), typeof(MultiPlayerPleaseWaitUI), typeof(PrivateRaceCreationUI) })
        {
            // These screens need nothing beyond their panel, which is on.
            AddScreen(u, screen, true);
        }
        // GetComponentInChildren without true searches only active objects; the please-wait screen
        // was just added with its object active.
        SimpleSpriteRotate spinner = Part<SimpleSpriteRotate>(u.GetComponentInChildren<MultiPlayerPleaseWaitUI>(), "SpinnerImage");
        // The spinner turns the transform of its own object, which also carries the new Image.
        spinner.TransformToRotate = spinner.gameObject.AddComponent<Image>().transform;
        MultiPlayerWaitingRoomUI waitingRoom = AddScreen<MultiPlayerWaitingRoomUI>(u);
        waitingRoom.WaitingRoomElementPrefab = Prefab<WaitingRoomElementHandler>();
        // The label is set on the prefab, so every waiting-room row made from it reads HOST.
        Part<Text>(waitingRoom.WaitingRoomElementPrefab, "HostText").text = "HOST";

        LeaderboardsUI leaderboards = AddScreen<LeaderboardsUI>(u);
        Transform tracksPanel = Part<Transform>(leaderboards, "TrackSelectionGameObject");
        ToggleGroup boardCars = Part<ToggleGroup>(tracksPanel, "CarToggleGroup");
        // All car toggles here use default settings, so the first car starts on.
        CarToggles(boardCars);
        // The leaderboard's car tabs open and close (and sound) with their toggles.
        foreach (Toggle tab in boardCars.GetComponentsInChildren<Toggle>())
        {
            // Every Toggle under the car group gets a helper, so this must run after CarToggles
            // has made them.
            tab.gameObject.AddComponent<AnimationToggleHelper>();
        }
        Part<Transform>(tracksPanel, "ScrollViewContent");
        leaderboards.TracksWithLeaderboards = TRACKS;
        // The track button and entry template are prefabs; PlayerStaticEntry, by contrast, is a
        // fixed object inside the board.
        leaderboards.TrackItemButton = Prefab<LeaderboardTrackSelectionButton>();
        leaderboards.LeaderboardEntryTemplate = Prefab<LeaderboardEntryUI>();
        Transform board = Part<Transform>(leaderboards, "LeaderboardDisplayGameObject");
        leaderboards.PlayerStaticEntry = Part<LeaderboardEntryUI>(board, "PlayerStaticEntry");
        // Creates the nested scroll view and its content, so the reflection pass reuses them by
        // name.
        Part<Transform>(Part<Transform>(board, "LeaderboardScrollView"), "LeaderboardContent");
        foreach (string name in new[] { "CarText", "TrackImage", "CloseButtonContentScreen" })
        {
            Part<Transform>(board, name);
        }
        // The board's markers (on while it loads, and when it has no entries) are placeholder texts.
        Part<Text>(board, "LoadingText").text = "Loading...";
        Part<Text>(board, "NoLeaderboardText").text = "No leaderboard";

        AppSettingsUI appSettings = AddScreen<AppSettingsUI>(u);
        Transform support = Part<Transform>(appSettings, "CustomerSupportBackgroundScreen");
        Transform form = Part<Transform>(support, "CustomerSupportSendLogsScreen");
        foreach (string name in new[] { "CustomerSupportCommentsField", "CustomerSupportEmailField", "CustomerSupportSubmitButton", "CustomerSupportQuitButton", "SendingLogsText" })
        {
            Part<Transform>(form, name);
        }
        // The options are listed in this order, so the first one is selected unless a value is
        // set.
        Part<Dropdown>(form, "CustomerSupportReasonDropdown").AddOptions(new List<string> { "Bug", "Question", "Feedback" });
        Part<Dropdown>(form, "CustomerSupportFeatureDropdown").AddOptions(new List<string> { "Single Player", "Multiplayer", "Career", "Leaderboards", "Other" });
        Part<Transform>(Part<Transform>(support, "CustomerSupportOnSuccessBackground"), "SuccessSendCloseButton");
        Part<Transform>(Part<Transform>(support, "CustomerSupportOnErrorBackground"), "FailedSendCloseButton");
        Part<Transform>(support, "CloseCSBackgroundButton");
        // Creates the credits panel with its close button, then switches the panel off.
        Hidden(appSettings, "CreditsGameObject", "CreditsCloseButton");
        // The volume sliders show their value as a percentage.
        foreach (string name in new[] { "MusicVolumeSlider", "SFXVolumeSlider" })
        {
            // "{0:0}%" rounds to a whole number, so 42.6 shows as "43%".
            Part<Slider>(appSettings, name).gameObject.AddComponent<SliderValueTextChange>().TextTemplate = "{0:0}%";
        }

        // The dirt on the driver's view in a race: a blank placeholder image whose alpha DirtScript sets.
        ui.DirtOnScreenCanvas = Add<Canvas>(u, "DirtOnScreenCanvas");
        Part<Image>(ui.DirtOnScreenCanvas, "DirtImage").sprite = new Sprite { name = "DirtSprite" };

        // The render texture object goes under UIManager's object, outside every screen.
        ui.CarRenderTextureInstance = Add<CarRenderTexture>(u, "CarRenderTexture");
        Transform pivot = Part<Transform>(ui.CarRenderTextureInstance, "CarPivot");
        // Renderers come in CARS order, one MeshRenderer per car named after it under CarPivot.
        // The reference is cast to Renderer so it fits the array type.
        ui.CarRenderTextureInstance.CarRenderers = Array.ConvertAll(CARS, car => (Renderer)Part<MeshRenderer>(pivot, car.ToString()));

        // The remaining content objects of the screens go below their panels; the engine fills the fields from them.
        foreach (UIScreen screen in u.GetComponentsInChildren<UIScreen>(true))
        {
            // GetFields() with no arguments returns only public fields.
            foreach (FieldInfo field in screen.GetType().GetFields())
            {
                Type type = field.FieldType;
                // The && binds before the ||: a field qualifies if it is a GameObject, or a
                // Component type from a UnityEngine namespace (Image, Text, Button and so on), and
                // only if it is still null. Project types, whose namespace is null and tested as
                // "", are skipped.
                if ((type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && (type.Namespace ?? "").StartsWith("UnityEngine")) && field.GetValue(screen) == null)
                {
                    // The object is named after the field. Part reuses any object of that name
                    // already below the screen, otherwise it makes one under the active panel or
                    // the screen itself. The Transform always exists, so nothing new is added to
                    // it.
                    Part<Transform>(screen, field.Name);
                }
            }
        }

        // The scene comes with every panel on, so each screen's Awake and Start see their content; after the first frame
        // the panels of the screens that are not showing are off, as Show leaves them.
        EngineHost.Post(() =>
        {
            // The true argument includes inactive screens, so nested screens under hidden parents
            // are reached too.
            foreach (UIScreen screen in u.GetComponentsInChildren<UIScreen>(true))
            {
                if (!screen.IsShowing)
                {
                    // Only screens that are not showing lose their panel; a showing screen keeps
                    // its panel as it is.
                    screen.MainBackgroundButton.gameObject.SetActive(false);
                }
            }
        });
    }

    /// <summary>
    /// panel defaults to true; the scrollable menu pages pass false.
    /// </summary>
    private static T AddScreen<T>(GameObject parent, bool panel = true) where T : UIScreen
    {
        return (T)AddScreen(parent, typeof(T), panel);
    }

    /// <summary>A screen named after its class; its MainBackgroundButton, which Show turns on and off, holds its content
    /// (a page of the scrollable menu holds it itself and leaves the button off).</summary>
    private static UIScreen AddScreen(GameObject parent, Type type, bool panel)
    {
        // The object is named after the screen class, for example CareerUI, so Part and
        // GetComponentInChildren lookups can find it by name and type.
        UIScreen screen = (UIScreen)Child(parent, type.Name).AddComponent(type);
        screen.MainBackgroundButton = Add<Button>(screen.gameObject, "MainBackgroundButton");
        // This flag also decides where Part puts a screen's new parts: under the button when it is
        // on, under the screen object when it is off.
        screen.MainBackgroundButton.gameObject.SetActive(panel);
        return screen;
    }

    /// <summary>The object called name below owner (made in owner's panel if there is none) with a T on it.</summary>
    private static T Part<T>(Component owner, string name) where T : Component
    {
        // The search is scoped to owner, so two owners can each hold a child with the same name.
        GameObject go = Descendant(owner.transform, name);
        if (go == null)
        {
            UIScreen screen = owner as UIScreen;
            // An object that is found is never moved, even if its parent is not the one this
            // fallback would choose.
            go = Child(screen != null && screen.MainBackgroundButton.gameObject.activeSelf ? screen.MainBackgroundButton.gameObject : owner.gameObject, name);
        }
        // An existing T is reused, otherwise one is added, so repeated calls with other component
        // types pile onto the same object.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>
    /// Searches breadth-first and excludes root itself, so the shallowest match wins; among matches
    /// at the same depth, the earlier sibling wins. Returns null when nothing below root has the
    /// name.
    /// </summary>
    private static GameObject Descendant(Transform root, string name)
    {
        Queue<Transform> next = new Queue<Transform>();
        next.Enqueue(root);
        while (next.Count > 0)
        {
            Transform t = next.Dequeue();
            if (t != root && t.name == name)
            {
                return t.gameObject;
            }
            for (int i = 0; i < t.childCount; i++)
            {
                next.Enqueue(t.GetChild(i));
            }
        }
        return null;
    }

    /// <summary>A sub-panel that starts off, with the controls it holds.</summary>
    private static void Hidden(Component owner, string name, params string[] children)
    {
        // The panel is a plain Transform, not a UIScreen, so its children are made directly under
        // it.
        Transform panel = Part<Transform>(owner, name);
        foreach (string child in children)
        {
            Part<Transform>(panel, child);
        }
        // The panel is switched off after its children exist, so the lookups above never depend on
        // active state.
        panel.gameObject.SetActive(false);
    }

    private static T Prefab<T>() where T : Component
    {
        // A null parent puts the prefab at the scene root, named after its type.
        T prefab = Add<T>(null, typeof(T).Name);
        EngineHost.MakeAsset(prefab.gameObject);
        return prefab;
    }

    private static T[] Rows<T>(Component owner, string parent, int count, Action<T> setup = null) where T : Component
    {
        Transform rows = Part<Transform>(owner, parent);
        T[] made = new T[count];
        for (int i = 0; i < count; i++)
        {
            // Names are numbered from 1, so count 9 gives Name1 to Name9, and made[i] holds the
            // row named i + 1.
            made[i] = Add<T>(rows.gameObject, typeof(T).Name + (i + 1));
            // setup runs on each row right after it is made, and is skipped when null.
            setup?.Invoke(made[i]);
        }
        return made;
    }

    /// <summary>A standings row: its Image is the background, its driver name has an Outline.</summary>
    private static void Row<T>(T row) where T : Component
    {
        row.gameObject.AddComponent<Image>();
        // The Outline is made on a DriverNameText child of the row.
        Part<Outline>(row, "DriverNameText");
    }

    private static Toggle MakeToggle(ToggleGroup group, string name, bool on)
    {
        Toggle toggle = Add<Toggle>(group.gameObject, name);
        // The group is assigned before isOn is set.
        toggle.group = group;
        toggle.isOn = on;
        return toggle;
    }

    private static T Tab<T>(ToggleGroup group, string name, bool on) where T : BarElementBase
    {
        // The bar element sits on the same object as its Toggle.
        return MakeToggle(group, name, on).gameObject.AddComponent<T>();
    }

    private static void CarToggles(ToggleGroup group, bool firstOn = true)
    {
        foreach (CarTypes car in CARS)
        {
            // Only the car whose value is 0 starts on, and only when firstOn is true.
            MakeToggle(group, car + "Toggle", firstOn && car == 0).gameObject.AddComponent<CarTag>().Car = car;
        }
    }

    private static void TrackToggles(ToggleGroup group)
    {
        foreach (Tracks track in TRACKS)
        {
            // The track whose value is 0 starts on.
            MakeToggle(group, track + "Toggle", track == 0).gameObject.AddComponent<TrackTag>().Track = track;
        }
    }

    /// <summary>A filter switches with the Toggle on its own object, which it both listens to and sets.</summary>
    private static T Filter<T>(T filter) where T : FilterElementHandler
    {
        // The same Toggle fills both fields. An existing Toggle on the object is reused, otherwise
        // one is added.
        filter.OnOffToggle = filter.ToggleInstance = filter.GetComponent<Toggle>() ?? filter.gameObject.AddComponent<Toggle>();
        return filter;
    }

    private static void SetRange(Slider slider, float max)
    {
        // minValue is not set, so the slider keeps whatever minimum it already has.
        slider.maxValue = max;
        slider.wholeNumbers = true;
    }
}
