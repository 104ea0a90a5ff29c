/*
 * Switches the game's UI between named screens through one persistent singleton component. Awake
 * collects references to every screen panel and checks the inspector-assigned sprites and objects,
 * so it must run before any screen is shown; Start then opens the home screen. ShowUI is the
 * single entry point: it updates a three-deep screen history, hides every panel through HideAllUI,
 * turns on the set of panels for the requested screen, and finally tells the car render texture
 * which screen is active. The remaining methods route the home button by the last race mode and
 * map track, car and time-of-day values to sprites.
 */
using UnityEngine;
using UnityEngine.Events;
using FSG.Log;
using FSG.Util.Helpers;
using FSG.Util.Extensions;
using FSG.CF2FSG;

/// <summary>
/// This class is the main point for showing and hiding various UI's in the game 
/// In Awake, it references the various uiScreens in the game
/// </summary>
public class UIManager : FSGSingleton<UIManager>
{
    /// <summary>
    /// None is the default value, so it is CurrentUIScreen until Start runs; None and Settings have
    /// no case in ShowUI and fall through to its error log.
    /// </summary>
    public enum UIScreen
    {
        None,

        HomeScreen,
        Settings,
        InGame,
        CarSelection,
        TrackSelection,
        SinglePlayer,
        MultiPlayerLobby,
        MultiPlayerWaitingRoom,
        MultiPlayerCreateRace,
        MultiPlayerFilter,
        MultiPlayerPasswordEntry,
        MultiPlayerPleaseWait,
        PrivateRaceCreation,
        CareerScreen,
        LoadingScreen,
        RaceOptionsScreen,
        EndOfGame,
        EndOfGameCareer,
        NameEntry,
        VersionError,
        LinkError,
        LeaderboardsScreen,
        AppSettingsScreen,
        StatisticsScreen,
        AFKWarningScreen,
        GenericWarning,
        FailedCareerSeriesWarningScreen,
        BannedWarningScreen,
        ResetCareerModeScreen,
    }

    #region UIHelpers (Pubic)
    /// <summary>
    /// CurrentUIScreen, PreviousUIScreen and PrePreviousUIScreen form a history that only ShowUI
    /// updates; ShowPreviousScreen and the NameEntry case read it back.
    /// </summary>
    public UIScreen CurrentUIScreen { get; private set; }
    public UIScreen PreviousUIScreen { get; private set; }
    public UIScreen PrePreviousUIScreen { get; private set; }
    /// <summary>
    /// True only for these four screens; CarSelection and TrackSelection also show the scrollable
    /// menu but are not counted here.
    /// </summary>
    public bool IsOnScrollableMenu
    {
        get
        {
            return (CurrentUIScreen == UIScreen.HomeScreen ||
                    CurrentUIScreen == UIScreen.SinglePlayer ||
                    CurrentUIScreen == UIScreen.MultiPlayerLobby ||
                    CurrentUIScreen == UIScreen.CareerScreen);
        }
    }
    #endregion//UIHelpers

    #region UIReferences
    /// <summary>
    /// Hidden from the inspector because Awake fills each of these references itself, before
    /// anything else in this class uses them.
    /// </summary>
    [HideInInspector]
    public HomeScreenUI HomeScreenUIInstance;

    [HideInInspector]
    public TopBarUI TopBarUIInstance;

    [HideInInspector]
    public BottomBarUI BottomBarUIInstance;

    [HideInInspector]
    public ScrollableMainMenu ScrollableMainMenuInstance;

    [HideInInspector]
    public CarSelectionUI CarSelectionUIInstance;

    [HideInInspector]
    public TrackSelectionUI TrackSelectionUIInstance;

    [HideInInspector]
    public HotLapsUI HotLapsUIInstance;

    [HideInInspector]
    public LoadingScreenUI LoadingScreenUIInstance;

    [HideInInspector]
    public InGameScreenUI InGameScreenUIInstance;

    [HideInInspector]
    public RaceOptionsUI RaceOptionsUIInstance;

    [HideInInspector]
    public AppSettingsUI  AppSettingsUIInstance;

    [HideInInspector]
    public EndOfGameUI EndOfGameUIInstance;

    [HideInInspector]
    public NameEntryUI NameEntryUIInstance;

    [HideInInspector]
    public VersionErrorUI VersionErrorUIInstance;

    [HideInInspector]
    public LinkErrorUI LinkErrorUInstance;

    [HideInInspector]
    public LeaderboardsUI LeaderboardsUInstance;

    [HideInInspector]
    public MultiplayerUI MultiplayerUIInstance;

    [HideInInspector]
    public ParallaxUI ParallaxUIInstance;

    [HideInInspector]
    public CareerUI CareerUIInstance;

    [HideInInspector]
    public StatisticsUI StatisticsUIInstance;

    [HideInInspector]
    public PasswordEntryUI PasswordEntryUIInstance;

    [HideInInspector]
    public MultiPlayerWaitingRoomUI MultiPlayerWaitingRoomUIInstance;

    [HideInInspector]
    public MultiPlayerPleaseWaitUI MultiPlayerPleaseWaitUIInstance;

    [HideInInspector]
    public MultiPlayerFiltersUI MultiPlayerFiltersUIInstance;

    [HideInInspector]
    public MultiPlayerCreateRaceUI MultiPlayerCreateRaceUIInstance;

    [HideInInspector]
    public MultiPlayerLobbyUI MultiPlayerLobbyUIInstance;

    [HideInInspector]
    public MultiPlayerBottomBarUI MultiPlayerBottomBarUIInstance;

    [HideInInspector]
    public PrivateRaceCreationUI PrivateRaceCreationUIInstance;

    [HideInInspector]
    public GenericWarningUI GenericWarningUIInstance;

    #endregion//UIReferences

    /// <summary>
    /// Shown only the first time the home screen opens on a device, then destroyed on later home
    /// visits; see the HomeScreen case in ShowUI.
    /// </summary>
    public GameObject NewsParentGameObject;
    
    /// <summary>
    /// Turned on only in the InGame case and turned off again by HideAllUI on every other screen
    /// change.
    /// </summary>
    public Canvas DirtOnScreenCanvas;

    /// <summary>
    /// Shown or hidden per screen like the panels, and also told the new screen after each change
    /// so it can set the car's rotation.
    /// </summary>
    public CarRenderTexture CarRenderTextureInstance;

    #region UI Sprites
    /// <summary>
    /// Only the non-glow sprites are passed to CheckReferenceSet in Awake; the glow versions are
    /// returned by the getters below without that check.
    /// </summary>
    [Header("Input Mode Sprites")]
    public Sprite TiltSteeringSprite;
    public Sprite VirtualWheelSprite;
    public Sprite DirectionalArrowsSprite;

    [Header("Day Time Sprites")]
    public Sprite DayTimeSprite;
    public Sprite DayTimeGlowSprite;

    public Sprite SunsetTimeSprite;
    public Sprite SunsetTimeGlowSprite;

    public Sprite NightTimeSprite;
    public Sprite NightTimeGlowSprite;

    [Header("Car Type Sprites")]
    public Sprite MidgetCarSprite;
    public Sprite WingedCarSprite;
    public Sprite NonWingedCarSprite;

    public Sprite MidgetCarGlowSprite;
    public Sprite WingedCarGlowSprite;
    public Sprite NonWingedCarGlowSprite;
    #endregion//UI Sprites

    #region Track Icon Types
    /// <summary>
    /// Chooses which Resources folder GetSpriteForTrack loads a track icon from.
    /// </summary>
    public enum TrackIconType
    {
        Transparent,
        Small,
        Big,
    }

    /// <summary>
    /// Resources folder names; GetSpriteForTrack appends the track enum's name to one of these.
    /// </summary>
    private const string TRACK_SELECTION_ICONS_BIG = "TrackSelectionIconsBig";
    private const string TRACK_SELECTION_ICONS_SMALL = "TrackSelectionIconsSmall";
    private const string TRACK_SELECTION_ICONS_TRANSPARENT = "TrackSelectionIconsTransparent";
    #endregion//Track Icon Types

    public const string DC_PLAYER_APPEND = " - DC";

    /// <summary>
    /// base.Awake runs first so the singleton base class sets itself up before this instance's
    /// references are gathered.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // Each panel field is passed by ref so CheckChildComponentExists can assign it; the
        // references that HideAllUI and ShowUI call later must all end up set.
        this.CheckChildComponentExists<Canvas>(ref DirtOnScreenCanvas);

        this.CheckChildComponentExists<HomeScreenUI>(ref HomeScreenUIInstance);
        this.CheckChildComponentExists<BottomBarUI>(ref BottomBarUIInstance);
        this.CheckChildComponentExists<ScrollableMainMenu>(ref ScrollableMainMenuInstance);
        this.CheckChildComponentExists<CarSelectionUI>(ref CarSelectionUIInstance);
        this.CheckChildComponentExists<TrackSelectionUI>(ref TrackSelectionUIInstance);
        this.CheckChildComponentExists<HotLapsUI>(ref HotLapsUIInstance);
        this.CheckChildComponentExists<LoadingScreenUI>(ref LoadingScreenUIInstance);
        this.CheckChildComponentExists<InGameScreenUI>(ref InGameScreenUIInstance);
        this.CheckChildComponentExists<RaceOptionsUI>(ref RaceOptionsUIInstance);
        this.CheckChildComponentExists<EndOfGameUI>(ref EndOfGameUIInstance);
        this.CheckChildComponentExists<NameEntryUI>(ref NameEntryUIInstance);
        this.CheckChildComponentExists<VersionErrorUI>(ref VersionErrorUIInstance);
        this.CheckChildComponentExists<LinkErrorUI>(ref LinkErrorUInstance);
        this.CheckChildComponentExists<LeaderboardsUI>(ref LeaderboardsUInstance);
        this.CheckChildComponentExists<MultiplayerUI>(ref MultiplayerUIInstance);
        this.CheckChildComponentExists<PasswordEntryUI>(ref PasswordEntryUIInstance);
        this.CheckChildComponentExists<CareerUI>(ref CareerUIInstance);
        this.CheckChildComponentExists<StatisticsUI>(ref StatisticsUIInstance);
        this.CheckChildComponentExists<TopBarUI>(ref TopBarUIInstance);
        this.CheckChildComponentExists<AppSettingsUI>(ref AppSettingsUIInstance);
        this.CheckChildComponentExists<GenericWarningUI>(ref GenericWarningUIInstance);

        this.CheckChildComponentExists<ParallaxUI>(ref ParallaxUIInstance);
        this.CheckChildComponentExists<MultiPlayerWaitingRoomUI>(ref MultiPlayerWaitingRoomUIInstance);
        this.CheckChildComponentExists<MultiPlayerPleaseWaitUI>(ref MultiPlayerPleaseWaitUIInstance);
        this.CheckChildComponentExists<MultiPlayerFiltersUI>(ref MultiPlayerFiltersUIInstance);
        this.CheckChildComponentExists<MultiPlayerCreateRaceUI>(ref MultiPlayerCreateRaceUIInstance);
        this.CheckChildComponentExists<MultiPlayerLobbyUI>(ref MultiPlayerLobbyUIInstance);
        this.CheckChildComponentExists<MultiPlayerBottomBarUI>(ref MultiPlayerBottomBarUIInstance);        
        this.CheckChildComponentExists<PrivateRaceCreationUI>(ref PrivateRaceCreationUIInstance);
        
        // Fields assigned in the inspector are passed by value to CheckReferenceSet, so it can
        // check them but not fill them.
        this.CheckReferenceSet(CarRenderTextureInstance);

        #region UI Sprite Checks
        this.CheckReferenceSet(TiltSteeringSprite);
        this.CheckReferenceSet(VirtualWheelSprite);
        this.CheckReferenceSet(DirectionalArrowsSprite);

        this.CheckReferenceSet(DayTimeSprite);
        this.CheckReferenceSet(SunsetTimeSprite);
        this.CheckReferenceSet(NightTimeSprite);

        this.CheckReferenceSet(MidgetCarSprite);
        this.CheckReferenceSet(WingedCarSprite);
        this.CheckReferenceSet(NonWingedCarSprite);
        #endregion//UI Sprite Checks

        this.CheckReferenceSet(NewsParentGameObject);

        // Keeps this object, and the panels under it, alive across scene loads so the references
        // gathered above stay valid.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Runs after Awake, so every panel reference is already set; with CurrentUIScreen still None,
    /// ShowUI goes through its forward branch and leaves both Previous and PrePrevious as None.
    /// </summary>
    public void Start()
    {
        ShowUI(UIScreen.HomeScreen);
        TopBarUIInstance.Show(true, false, true, false);
    }

    /// <summary>
    /// The target always equals PreviousUIScreen, so ShowUI takes its back branch, unless Previous
    /// equals Current, in which case nothing changes.
    /// </summary>
    public void ShowPreviousScreen()
    {
        ShowUI(PreviousUIScreen);
    }

    /// <summary>
    /// History is updated before HideAllUI runs, so HideAllUI and the switch below see the target
    /// screen as CurrentUIScreen and the screen being left (or, on a back step, the one before it)
    /// as PreviousUIScreen.
    /// </summary>
    public void ShowUI(UIScreen uiscreen)
    {
        // Asking for the screen already shown does nothing: panels are not reset and the car
        // rotation is not reapplied.
        if (CurrentUIScreen == uiscreen)
        {
            return;
        }

        // Back step: with PrePrevious A, Previous B and Current C, ShowUI(B) leaves Current B and
        // both Previous and PrePrevious A, so C is not recorded and the next back step returns to
        // A instead of C.
        if (uiscreen == PreviousUIScreen)
        {
            PreviousUIScreen = PrePreviousUIScreen;
            PrePreviousUIScreen = PreviousUIScreen;
            CurrentUIScreen = uiscreen;

            FSGDebug.LogFormat("Setting UI to first layer to avoid cyclic flow. {0}", CurrentUIScreen);
        }
        else
        {
            // Forward step shifts the history: with PrePrevious A, Previous B and Current C,
            // ShowUI(D) gives PrePrevious B, Previous C and Current D.
            PrePreviousUIScreen = PreviousUIScreen;
            PreviousUIScreen = CurrentUIScreen;
            CurrentUIScreen = uiscreen;
        }

        // HideAllUI leaves the top bar, bottom bar, scrollable menu, multiplayer bottom bar,
        // multiplayer UI and version error panel untouched, so each case sets those it needs, and
        // a case that skips one keeps its state from the previous screen.
        HideAllUI();

        FSGDebug.LogFormat("Showing UI: {0}", uiscreen);

        switch (uiscreen)
        {
            case UIScreen.HomeScreen:
            {
                // The PlayerPrefs flag stays 0 until the news has been shown once; after that
                // every home visit destroys the news object.
                string newsPlayerPrefString = "ShowInsaneFeatureNews2017";
                int seenNews = PlayerPrefs.GetInt(newsPlayerPrefString, 0);
                if (seenNews == 0)
                {
                    NewsParentGameObject.SetActive(true);
                    PlayerPrefs.SetInt(newsPlayerPrefString, 1);
                }
                else
                {
                    Destroy(NewsParentGameObject);
                }

                // Same top bar flags that Start passes, so the home screen looks the same whether
                // opened at startup or later.
                TopBarUIInstance.Show(true, false, true, false);
                CarRenderTextureInstance.Show(true);
                ScrollableMainMenuInstance.Show(true);
                HomeScreenUIInstance.Show(true);
                BottomBarUIInstance.Show(true);
                ParallaxUIInstance.Show(true);
                ScrollableMainMenuInstance.SetScrollableMenu(GameConstants.ScrollableMenu.HomeScreen, true);
                break;
            }

            case UIScreen.SinglePlayer:
            {
                TopBarUIInstance.Show(true, false, true, false);
                ParallaxUIInstance.Show(true);
                
                CarRenderTextureInstance.Show(true);
                ScrollableMainMenuInstance.Show(true);
                HomeScreenUIInstance.Show(false);
                BottomBarUIInstance.Show(true);
                HotLapsUIInstance.Show(true);

                break;
            }

            case UIScreen.CarSelection:
            {
                TopBarUIInstance.Show(false, false, false, false);
                CarRenderTextureInstance.Show(true);
                ScrollableMainMenuInstance.Show(true);
                CarSelectionUIInstance.Show(true);
                BottomBarUIInstance.Show(false);
                ParallaxUIInstance.Show(true);

                break;
            }

            case UIScreen.TrackSelection:
            {
                TopBarUIInstance.Show(false, false, false, false);
                ScrollableMainMenuInstance.Show(true);
                TrackSelectionUIInstance.Show(true);
                BottomBarUIInstance.Show(false);
                ParallaxUIInstance.Show(true);

                break;
            }
            case UIScreen.LoadingScreen:
            {
                TopBarUIInstance.Show(false, false, false, false);
                BottomBarUIInstance.Show(false);

                LoadingScreenUIInstance.Show(true);
                break;
            }
            // Loading screen and home screen are hidden again here even though HideAllUI already
            // hid them.
            case UIScreen.InGame:
            {
                TopBarUIInstance.Show(false, false, false, false);

                HomeScreenUIInstance.Show(false);
                LoadingScreenUIInstance.Show(false);
                BottomBarUIInstance.Show(false);

                InGameScreenUIInstance.Show(true);
                ScrollableMainMenuInstance.Show(false);
                // This is the only case that turns the dirt canvas on; since CurrentUIScreen is
                // already InGame, HideAllUI also skipped disabling the controls.
                DirtOnScreenCanvas.gameObject.SetActive(true);
                break;
            }
            case UIScreen.RaceOptionsScreen:
            {
                // The top bar is shown only while the application is paused, and its last flag is
                // true unless the last race was multiplayer.
                if (ApplicationManager.Instance.IsPaused)
                {
                    TopBarUIInstance.Show(true, true, false, PlayerPreferencesManager.Instance.Prefs.Settings.LastRaceMode != GameConstants.RaceType.MultiPlayer);
                }
                else
                {
                    TopBarUIInstance.Show(false, false, false, false);
                }

                BottomBarUIInstance.Show(false);
                RaceOptionsUIInstance.Show(true);
                ParallaxUIInstance.Show(true);

                break;
            }
            case UIScreen.EndOfGame:
            {
                TopBarUIInstance.Show(false, false, false, false);
                EndOfGameUIInstance.Show(true);
                CarRenderTextureInstance.Show(true);

                break;
            }
            case UIScreen.EndOfGameCareer:
            {
                TopBarUIInstance.Show(false, false, false, false);
                HomeScreenUIInstance.Show(false);
                BottomBarUIInstance.Show(false);
                CareerUIInstance.Show(true, true);
                CarRenderTextureInstance.Show(true);

                break;
            }
            case UIScreen.CareerScreen:
            {
                TopBarUIInstance.Show(true, false, true, false);
                ParallaxUIInstance.Show(true);
                ScrollableMainMenuInstance.Show(true);
                HomeScreenUIInstance.Show(false);
                BottomBarUIInstance.Show(true);
                CareerUIInstance.Show(true, false);

                break;
            }
            case UIScreen.NameEntry:
            {
                TopBarUIInstance.Show(false, false, false, false);
                NameEntryUIInstance.Show(true);
                ParallaxUIInstance.Show(true);
                BottomBarUIInstance.Show(true);
                // The settings panel stays open under name entry only when PreviousUIScreen is
                // AppSettingsScreen, which after a forward step is the screen just left.
                AppSettingsUIInstance.Show(PreviousUIScreen == UIScreen.AppSettingsScreen);
                break;
            }
            case UIScreen.MultiPlayerPasswordEntry:
            {
                TopBarUIInstance.Show(false, false, false, false);
                PasswordEntryUIInstance.Show(true);
                ParallaxUIInstance.Show(true);
                break;
            }
            case UIScreen.VersionError:
            {
                TopBarUIInstance.Show(false, false, false, false);
                VersionErrorUIInstance.Show(true);
                break;
            }
            case UIScreen.LinkError:
            {
                TopBarUIInstance.Show(false, false, false, false);
                LinkErrorUInstance.Show(true);
                ParallaxUIInstance.Show(true);
                break;
            }
            case UIScreen.StatisticsScreen:
            {
                TopBarUIInstance.Show(false, false, false, false);
                ParallaxUIInstance.Show(true);
                CarRenderTextureInstance.Show(true);
                StatisticsUIInstance.Show(true);
                break;
            }
            case UIScreen.LeaderboardsScreen:
            {
                TopBarUIInstance.Show(false, false, false, false);
                ParallaxUIInstance.Show(true);
                LeaderboardsUInstance.Show(true);
                break;
            }
            case UIScreen.AppSettingsScreen:
            {
                TopBarUIInstance.Show(false, false, false, false);
                ParallaxUIInstance.Show(true);
                BottomBarUIInstance.Show(true);
                AppSettingsUIInstance.Show(true);
                break;
            }
            // The multiplayer bottom bar and main bottom bar are hidden explicitly because
            // HideAllUI does not touch them.
            case UIScreen.MultiPlayerWaitingRoom:
            {
                ParallaxUIInstance.Show(true);
                MultiPlayerWaitingRoomUIInstance.Show(true);
                MultiPlayerBottomBarUIInstance.Show(false);
                TopBarUIInstance.Show(false, false, false, false);
                BottomBarUIInstance.Show(false);
                break;
            }
            case UIScreen.MultiPlayerPleaseWait:
            {
                TopBarUIInstance.Show(false, false, false, false);
                ParallaxUIInstance.Show(true);
                BottomBarUIInstance.Show(false);
                MultiPlayerBottomBarUIInstance.Show(false);
                MultiPlayerPleaseWaitUIInstance.Show(true);
                break;
            }
            // The filter, create and lobby screens share the multiplayer bottom bar and differ
            // only in the state set on it after it is shown.
            case UIScreen.MultiPlayerFilter:
            {
                ParallaxUIInstance.Show(true);
                BottomBarUIInstance.Show(true);
                MultiPlayerFiltersUIInstance.Show(true);
                MultiPlayerBottomBarUIInstance.Show(true);
                MultiPlayerBottomBarUIInstance.CurrentState = MultiPlayerBarElement.MultiPlayerBarAction.ShowFilters;
                break;
            }
            case UIScreen.MultiPlayerCreateRace:
            {
                ParallaxUIInstance.Show(true);
                BottomBarUIInstance.Show(true);
                MultiPlayerCreateRaceUIInstance.Show(true);
                MultiPlayerBottomBarUIInstance.Show(true);
                MultiPlayerBottomBarUIInstance.CurrentState = MultiPlayerBarElement.MultiPlayerBarAction.ShowCreate;
                break;
            }
            case UIScreen.MultiPlayerLobby:
            {
                TopBarUIInstance.Show(true, false, true, false);
                BottomBarUIInstance.Show(true);
                MultiplayerUIInstance.Show(true);
                HomeScreenUIInstance.Show(false);
                ScrollableMainMenuInstance.Show(true);
                ParallaxUIInstance.Show(true);
                MultiPlayerLobbyUIInstance.Show(true);
                MultiPlayerBottomBarUIInstance.Show(true);
                MultiPlayerBottomBarUIInstance.CurrentState = MultiPlayerBarElement.MultiPlayerBarAction.ShowLobby;
                break;
            }
            // Shows the create-race panel plus the private-race panel, with the bar in the same
            // ShowCreate state as MultiPlayerCreateRace.
            case UIScreen.PrivateRaceCreation:
            {
                ParallaxUIInstance.Show(true);
                BottomBarUIInstance.Show(true);
                MultiPlayerCreateRaceUIInstance.Show(true);
                MultiPlayerBottomBarUIInstance.Show(true);
                PrivateRaceCreationUIInstance.Show(true);
                MultiPlayerBottomBarUIInstance.CurrentState = MultiPlayerBarElement.MultiPlayerBarAction.ShowCreate;
                break;
            }
            // The warning screens set no top or bottom bar, so those keep whatever the previous
            // screen left.
            case UIScreen.AFKWarningScreen:
            {
                GenericWarningUIInstance.ShowAFK(true);
                ParallaxUIInstance.Show(true);
                break;
            }
            case UIScreen.GenericWarning:
            {
                GenericWarningUIInstance.ShowGenericWarning();
                ParallaxUIInstance.Show(true);
                break;
            }
            case UIScreen.FailedCareerSeriesWarningScreen:
            {
                GenericWarningUIInstance.ShowFailedCareerSeries();
                ParallaxUIInstance.Show(true);
                break;
            }
            case UIScreen.BannedWarningScreen:
            {
                GenericWarningUIInstance.ShowBannedScreen();
                ParallaxUIInstance.Show(true);
                break;
            }
            case UIScreen.ResetCareerModeScreen:
            {
                GenericWarningUIInstance.ShowResetCareerModeScreen();
                ParallaxUIInstance.Show(true);
                break;
            }
            // Reached for None, Settings and any value without a case; the history is already
            // updated and every panel hidden, so the result is a screen with no panels turned on.
            default:
            {
                FSGDebug.LogErrorFormat("No support for screen: {0}", uiscreen);
                break;
            }
        }

        // Runs for every screen that passed the early return, including the default case.
        CarRenderTextureInstance.SetCarRotationForScreen(uiscreen);
    }

    /// <summary>
    /// Any race mode other than MultiPlayer or Career, including unset values, leads to the
    /// single-player screen.
    /// </summary>
    public void OnHomeButtonPress()
    {
        if (PlayerPreferencesManager.Instance.Prefs.Settings.LastRaceMode == GameConstants.RaceType.MultiPlayer)
        {
            ShowUI(UIScreen.MultiPlayerLobby);
        }
        else if (PlayerPreferencesManager.Instance.Prefs.Settings.LastRaceMode == GameConstants.RaceType.Career)
        {
            ShowUI(UIScreen.CareerScreen);
        }
        else
        {
            ShowUI(UIScreen.SinglePlayer);
        }
    }

    #region Get Sprite Methods
    /// <summary>
    /// glow picks the highlighted variant; an unknown time of day logs a warning and falls back to
    /// the plain day sprite, even when glow is asked for.
    /// </summary>
    public Sprite GetPreferredDayTimeSprite(GameConstants.DayNight dayTime, bool glow = false)
    {
        switch (dayTime)
        {
	        case GameConstants.DayNight.Day:
	        {
	            return glow ? DayTimeGlowSprite : DayTimeSprite;
	        }
	        case GameConstants.DayNight.SunSet:
	        {
	            return glow ? SunsetTimeGlowSprite : SunsetTimeSprite;
	        }
	        case GameConstants.DayNight.Night:
	        {
	            return glow ? NightTimeGlowSprite : NightTimeSprite;
	        }
	        default:
	        {
	            FSGDebug.LogWarningFormat("No day time sprite for {0}", dayTime);
	            return DayTimeSprite;
	        }
        }
    }

    /// <summary>
    /// An unknown car type logs a warning and returns the plain winged sprite regardless of
    /// glowVersion.
    /// </summary>
    public Sprite GetSpriteForCarType(GameConstants.CarTypes carTypes, bool glowVersion = false)
    {
        switch (carTypes)
        {
            case GameConstants.CarTypes.WingedCar:
            {
                return glowVersion ? WingedCarGlowSprite : WingedCarSprite;
            }
            case GameConstants.CarTypes.NonWingedCar:
            {
                return glowVersion ? NonWingedCarGlowSprite : NonWingedCarSprite;
            }
            case GameConstants.CarTypes.MidgetCar:
            {
                return glowVersion ? MidgetCarGlowSprite : MidgetCarSprite;
            }
            default:
            {
                FSGDebug.LogWarningFormat("No car sprite for {0}", carTypes);
                return WingedCarSprite;
            }
        }
    }

    /// <summary>
    /// Load a stock track image (title bar, track info)
    /// </summary>
    public Sprite GetSpriteForTrack(GameConstants.Tracks trackName, TrackIconType iconType = TrackIconType.Transparent)
    {
        // Builds a Resources path of the form folder/TrackEnumName; for example, Big with a track
        // value gives "TrackSelectionIconsBig/" followed by that value's name.
        string trackIconImagePath = string.Empty;
        switch (iconType)
        {
            case TrackIconType.Transparent:
            {
                trackIconImagePath = string.Format("{0}/{1}", TRACK_SELECTION_ICONS_TRANSPARENT, trackName);
                break;
            }
            case TrackIconType.Small:
            {
                trackIconImagePath = string.Format("{0}/{1}", TRACK_SELECTION_ICONS_SMALL, trackName);
                break;
            }
            case TrackIconType.Big:
            {
                trackIconImagePath = string.Format("{0}/{1}", TRACK_SELECTION_ICONS_BIG, trackName);
                break;
            }
        }

        // Resources.Load returns null when no sprite exists at the path, so callers get null for a
        // track without an icon.
        return Resources.Load<Sprite>(trackIconImagePath);
    }
    #endregion//Get Sprite Methods

    /// <summary>
    /// Called only from ShowUI after the history update, so CurrentUIScreen here is already the
    /// screen being shown.
    /// </summary>
    private void HideAllUI()
    {
        // Only the AFK warning is turned off here; the other warning screens are not reset by this
        // method.
        GenericWarningUIInstance.ShowAFK(false);
        CarRenderTextureInstance.Show(false);

        HotLapsUIInstance.Show(false);
        HomeScreenUIInstance.Show(false);
        CarSelectionUIInstance.Show(false);
        TrackSelectionUIInstance.Show(false);
        LoadingScreenUIInstance.Show(false);
        InGameScreenUIInstance.Show(false);
        RaceOptionsUIInstance.Show(false);
        EndOfGameUIInstance.Show(false);
        NameEntryUIInstance.Show(false);
        LeaderboardsUInstance.Show(false);
        ParallaxUIInstance.Show(false);
        CareerUIInstance.Show(false, false);
        AppSettingsUIInstance.Show(false);
        StatisticsUIInstance.Show(false);
        PasswordEntryUIInstance.Show(false);
        MultiPlayerWaitingRoomUIInstance.Show(false);
        MultiPlayerPleaseWaitUIInstance.Show(false);
        MultiPlayerFiltersUIInstance.Show(false);
        MultiPlayerCreateRaceUIInstance.Show(false);
        MultiPlayerLobbyUIInstance.Show(false);
        PrivateRaceCreationUIInstance.Show(false);
        DirtOnScreenCanvas.gameObject.SetActive(false);
        LinkErrorUInstance.Show(false);

        // Controls are disabled on every screen change except one into InGame, since
        // CurrentUIScreen already holds the target.
        if (CurrentUIScreen != UIScreen.InGame)
        {
            CF2FSGManager.Instance.DisableAllControls(true);
        }
    }
}
