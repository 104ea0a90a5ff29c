/*
 * Drives the home menu screen: player name, XP bar, a random LED news line, a statistics button
 * that appears after enough races, a fading logo and buttons to other screens. Show(true) calls
 * RefreshMainMenuUI, which fills these in and starts the AnimateExpBar coroutine unless one is
 * already running. AnimateExpBar compares the XP last drawn, kept in _visualExpValue and
 * _visualExpLevel, with the current values from ExperienceManager and animates between them, or
 * snaps on the first run. Update pins the logo in place and fades it with the menu's scroll
 * position.
 */
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using FSG.Util.Helpers;

/// <summary>
/// This script manages Home screen UI
/// </summary>

public class HomeScreenUI : UIScreen 
{
    [Header("Common")]
    public Text LedBoardText;
    public Text LoginInText;
    public Image[] FlashLightImages;
    public CanvasGroup GameLogoImage;
    public Button CarRenderTextureButton;
    public RectTransform HomeScreenBgRectTransform;

    [Header("RHS Buttons")]
    public Button StatsButton;
    public Button LeaderboardsButton;

    [Header("Avatar")]
    public Text PlayerNameText;

    public Button NamePlateButton;
    public Button ProfilePictureButton;

    public Animator PlayerNameTextAnimator;

    [Header("XP")]
    public Image ExpFillImage;
    public Text ExpLevelText;
    public Text ExpValueText;

    /// <summary>
    /// This world position is captured in Awake and written back every Update, so the logo holds
    /// still in world space while its parent scrolls.
    /// </summary>
    private Vector2 _originialGameLogoPosition;

    private const string EXP_FORMAT = "{0} / {1}";
    /// <summary>
    /// Durations are in seconds. A level-up runs a 0.25 fill to full, a 0.05 pause and a 0.25
    /// pause, then the 0.75 fill to the new amount.
    /// </summary>
    private const float TIME_TO_ANIMATE_LEVELUP_FILL = 0.25f;
    private const float PRE_LEVELUP_WAIT = 0.05f;
    private const float POST_LEVELUP_WAIT = 0.25f;
    private const float TIME_TO_ANIMATE_FILL = 0.75f;

    /// <summary>
    /// The handle is null while no XP animation runs. RefreshMainMenuUI starts an animation only
    /// when it is null, and AnimateExpBar clears it at its end.
    /// </summary>
    MovementEffects.CoroutineHandle _animateExpBarCoroutine;
    /// <summary>
    /// A value of -1 means no XP has been drawn yet, which makes AnimateExpBar snap to the current
    /// values instead of animating.
    /// </summary>
    private int _visualExpValue = -1;
    private int _visualExpLevel = -1;

    void Awake()
    {
        this.CheckReferenceSet(StatsButton);
        this.CheckReferenceSet(LoginInText);
        this.CheckReferenceSet(LedBoardText);
        this.CheckReferenceSet(GameLogoImage);

        this.CheckReferenceSet(PlayerNameText);
        this.CheckReferenceSet(NamePlateButton);
        this.CheckReferenceSet(LeaderboardsButton);
        this.CheckReferenceSet(ProfilePictureButton);
        this.CheckReferenceSet(CarRenderTextureButton);
        this.CheckReferenceSet(HomeScreenBgRectTransform);

        _originialGameLogoPosition = GameLogoImage.transform.position;
        // The stats button starts active only when the completed-race count is strictly above
        // NUMBER_OF_GAMES_TO_SHOW_STATS, and at full scale. RefreshMainMenuUI handles the case
        // where it becomes eligible later.
        StatsButton.gameObject.SetActive(FSGSingleton<PlayerStatisticsManager>.Instance.GetRacesComplete(true,true,true,false,GameConstants.CarTypes.MidgetCar,false,GameConstants.Tracks.CushinPushin) > GameConstants.NUMBER_OF_GAMES_TO_SHOW_STATS);
        StatsButton.transform.localScale = Vector3.one;
    }

    void Start()
    {
        if (FSGSingleton<ApplicationManager>.Instance.IsIphoneX)
        {
            // On iPhone X, the background's bottom edge is pushed 33 units below its anchors while
            // the other edges sit on them.
            HomeScreenBgRectTransform.offsetMax = new Vector2(0, 0);
            HomeScreenBgRectTransform.offsetMin = new Vector2(0, -33);
        }

        // Reparents the screen under the scrolling main menu's background button as its second
        // child, so it draws above the first child.
        transform.SetParent(FSGSingleton<UIManager>.Instance.ScrollableMainMenuInstance.MainBackgroundButton.transform);
        transform.SetSiblingIndex(1);

    }

    void OnEnable()
    {
        StatsButton.onClick.AddListener(OnStatsButtonClicked);
        NamePlateButton.onClick.AddListener(OnNamePlateButtonClicked);
        LeaderboardsButton.onClick.AddListener(OnLeaderboardsButtonClicked);
        ProfilePictureButton.onClick.AddListener(OnProfilePictureClick);
        CarRenderTextureButton.onClick.AddListener(OnCarRenderTextureButtonClick);
    }


    void Update()
    {
        // This is checked every frame while showing, so the picture becomes clickable as soon as
        // the client logs in.
        if (IsShowing) ProfilePictureButton.interactable = PlayFabClientAPI.IsClientLoggedIn();

        GameLogoImage.transform.position = _originialGameLogoPosition;
        // The logo targets full opacity while less than 33% scrolled, and zero otherwise. The 0.1
        // lerp closes a tenth of the gap each frame, so fading out goes 1, 0.9, 0.81 and so on.
        float targetAlpha = FSGSingleton<UIManager>.Instance.ScrollableMainMenuInstance.ScrollPercentage < 0.33f ? 1 : 0 ;
        GameLogoImage.alpha = Mathf.Lerp(GameLogoImage.alpha, targetAlpha, 0.1f);
    }

    void OnDisable()
    {
        StatsButton.onClick.RemoveListener(OnStatsButtonClicked);
        NamePlateButton.onClick.RemoveListener(OnNamePlateButtonClicked);
        LeaderboardsButton.onClick.RemoveListener(OnLeaderboardsButtonClicked);
        ProfilePictureButton.onClick.RemoveListener(OnProfilePictureClick);
        CarRenderTextureButton.onClick.RemoveListener(OnCarRenderTextureButtonClick);
    }

    public void Show(bool state)
    {
        if (IsShowing == state) return;
        IsShowing = state;

        if (IsShowing) RefreshMainMenuUI();
        else AutoTextTyper.Instance.ResetText(LedBoardText);

    }

    public void RefreshMainMenuUI()
    {
        // Plays the name animation while the player still has the default name.
        PlayerNameTextAnimator.SetBool(GameConstants.PlayAnimationHashId, FSGSingleton<ApplicationManager>.Instance.IsDefaultName());

        if (PlayFabClientAPI.IsClientLoggedIn()) PlayerNameText.text = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PlayerName;
        else PlayerNameText.text = " - ";

      
        bool shouldShowStats = FSGSingleton<PlayerStatisticsManager>.Instance.GetRacesComplete(true, true, true, false, GameConstants.CarTypes.MidgetCar, false, GameConstants.Tracks.CushinPushin) > GameConstants.NUMBER_OF_GAMES_TO_SHOW_STATS;

        // Reacts only when the count crosses the threshold after Awake: the button is activated at
        // zero scale and its Animator enabled, with a sound 1.5 seconds later.
        if (shouldShowStats && !StatsButton.gameObject.activeSelf)
        {
            StatsButton.gameObject.SetActive(true);
            StatsButton.transform.localScale = Vector3.zero;
            FSGSingleton<AudioManager>.Instance.PlaySoundWithDelay(SoundNames.yellowPin, 1.5f);
            StatsButton.GetComponent<Animator>().enabled = true;
        }

        // LEDNews holds lines separated by '|', and one is picked at random; text without '|'
        // gives a single line.
        string[] splitLEDs = FSGSingleton<PlayFabManager>.Instance.LEDNews.Split('|');
        string led = splitLEDs[Random.Range(0, splitLEDs.Length)];

        AutoTextTyper.Instance.SetText(LedBoardText, led, true, 2f, 0.075f, 32);


        // Prevents two XP animations from running at once; a refresh during one leaves it to
        // finish with the values it read.
        if (_animateExpBarCoroutine == null) _animateExpBarCoroutine = MovementEffects.Timing.RunCoroutine(AnimateExpBar());
    }

    public void UpdateProfilePicture(Sprite profilePicture)
    {
        ProfilePictureButton.image.sprite = profilePicture;
    }

    private void OnLeaderboardsButtonClicked()
    {
        FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.LeaderboardsScreen);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
    }

    private void OnStatsButtonClicked()
    {
        FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.StatisticsScreen);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
        FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.AccessStatistics, null);
    }

    private void OnNamePlateButtonClicked()
    {
        FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.NameEntry);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
    }

    public void OnProfilePictureClick()
    {
        FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.NameEntry);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
    }

    private void OnCarRenderTextureButtonClick()
    {
        FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.CarSelection);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
    }

    private System.Collections.Generic.IEnumerator<float> AnimateExpBar()
    {
        int currentExp = 0;
        int currentLevel = 0;
        float normToLevel = 0;
        // GetPlayerLevel fills in the level, the fraction of the bar to fill and the exp count
        // through its ref arguments.
        FSGSingleton<ExperienceManager>.Instance.GetPlayerLevel(ref currentLevel, ref normToLevel, ref currentExp);

        if (_visualExpValue != -1 && _visualExpLevel != -1)
        {
            float timer;
            float delta;
            int maxExpNeeded;
            int startExp;
            float startFillAmount;

            // On a level change, first finishes the old level's bar: the fill goes from its
            // current amount to full, and the text counts up to the cap for currentLevel - 1,
            // playing the points sound each frame.
            if (_visualExpLevel != currentLevel)
            {
                maxExpNeeded = FSGSingleton<ExperienceManager>.Instance.GetNextLevelMaxExp(currentLevel - 1);
                startExp = _visualExpValue;
                startFillAmount = ExpFillImage.fillAmount;
                timer = 0;
                delta = 0;

                while (delta != 1)
                {
                    timer += Time.deltaTime;
                    delta = Mathf.Clamp01(timer / TIME_TO_ANIMATE_LEVELUP_FILL);
                    ExpFillImage.fillAmount = Mathf.Lerp(startFillAmount, 1f, delta);
                    ExpValueText.text = string.Format(EXP_FORMAT, (int)Mathf.Lerp(startExp, maxExpNeeded, delta), maxExpNeeded); 

                    FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.pointsupdate);
                    yield return 0;
                }

                yield return MovementEffects.Timing.WaitForSeconds(PRE_LEVELUP_WAIT);
                // Levels are shown one-based, so level 0 displays as 1.
                ExpLevelText.text = (currentLevel + 1).ToString();

                FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.statsupdate);
                yield return MovementEffects.Timing.WaitForSeconds(POST_LEVELUP_WAIT);

                // Empties the bar and starts the next count from the old cap.
                ExpFillImage.fillAmount = 0;
                _visualExpValue = maxExpNeeded;
            }

            maxExpNeeded = FSGSingleton<ExperienceManager>.Instance.GetNextLevelMaxExp(currentLevel);
            startExp = _visualExpValue;
            startFillAmount = ExpFillImage.fillAmount;
            timer = 0;
            delta = 0;

            // Example: same level, 40 drawn, 70 current, cap 100, normToLevel 0.7. Over 0.75
            // seconds the bar fills toward 0.7, and halfway through the text reads 55 / 100.
            while (delta != 1)
            {
                timer += Time.deltaTime;
                delta = Mathf.Clamp01(timer / TIME_TO_ANIMATE_FILL);
                ExpFillImage.fillAmount = Mathf.Lerp(startFillAmount, normToLevel, delta);
                ExpValueText.text = string.Format(EXP_FORMAT, (int)Mathf.Lerp(startExp, currentExp, delta), maxExpNeeded);

                yield return 0;
            }
        }

        // Both the snap path and the end of an animation reach this call, which stores the values
        // as the baseline for the next run.
        ClampExpVisuals(currentExp, currentLevel, normToLevel);
        yield return 0;

        // The handle is cleared one yield after the final values are written, so the next refresh
        // can start a new run.
        _animateExpBarCoroutine = null;
    }

    /// <summary>
    /// Sets the bar, the level text and the count text directly to the given values and records
    /// them as drawn.
    /// </summary>
    private void ClampExpVisuals(int currentExp, int currentLevel, float normToLevel)
    {
        ExpFillImage.fillAmount = normToLevel;
        _visualExpLevel = currentLevel;
        _visualExpValue = currentExp;
        int maxExpNeeded = FSGSingleton<ExperienceManager>.Instance.GetNextLevelMaxExp(currentLevel);
        ExpLevelText.text = (currentLevel + 1).ToString();
        ExpValueText.text = string.Format(EXP_FORMAT, currentExp, maxExpNeeded);

        
    }

}
