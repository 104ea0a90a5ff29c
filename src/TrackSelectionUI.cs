/*
 * Lets the player pick a track and a time of day, writing each choice straight to
 * PlayerPreferencesManager as its toggle turns on, so the apply button only returns to the
 * previous screen. Track toggles are the children of TrackSelectionToggleGroup, each paired with
 * its TrackTag in Awake; Show restores the toggles and scroll position from saved preferences and
 * takes input focus. Keyboard commands arrive through the InputManager handler interface and move
 * a focus value between the two viewports, the apply button, the track group and the three time
 * toggles. Awake must build the toggle list before OnEnable subscribes to it.
 */
using System.Collections.Generic;
using System.Linq;
using FSG.Util.Helpers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TrackSelectionUI : UIScreen, InputManager.IInputHandler
{
    [Header("Day Time Toggles")]
    public ToggleGroup TimeToggleGroup;
    public Toggle DayTimeToggle;
    public Toggle SunsetTimeToggle;
    public Toggle NightTimeToggle;
    [Header("Controls and Title")]
    public Button ApplyButton;
    public Image CurrentRaceModeTitle;
    public Sprite HotLapsTitleText;
    public Sprite SinglePlayerTitleText;
    public Sprite MultiPlayerTitleText;
    [Header("Track Selection")]
    public GameObject TrackSelectionBg;
    public ToggleGroup TrackSelectionToggleGroup;
    public Button NextTrackButton;
    public Button PreviousTrackButton;
    public ScrollRect TrackScrollBar;
    [Header("Focus Controls")]
    public Selectable TrackViewport;
    public Selectable DayTimeViewport;

    /// <summary>
    /// Every Toggle under the track group, inactive ones included, in hierarchy order; its length
    /// is the denominator of the scroll position.
    /// </summary>
    private Toggle[] _trackToggles;
    private GameObject _currentlySelectedObject;
    /// <summary>
    /// Filled once in Awake; every track toggle needs a TrackTag, since lookups read Track from the
    /// stored value.
    /// </summary>
    private Dictionary<Toggle, TrackTag> _trackTagToggle = new Dictionary<Toggle, TrackTag>();

    /// <summary>
    /// Focus for keyboard navigation. In keyboard mode setting it also selects the object's
    /// Selectable so the highlight follows, and the value must then be non-null; otherwise only the
    /// field changes.
    /// </summary>
    private GameObject CurrentlySelectedObject
    {
        get { return _currentlySelectedObject; }

        set
        {
            _currentlySelectedObject = value;
            if (FSGSingleton<InputManager>.Instance.KeyboardControls)
            {
                var nextSelectable = _currentlySelectedObject.GetComponent<Selectable>();
                if (nextSelectable != null)
                {
                    nextSelectable.Select();
                }
            }
        }
    }

    private void Awake()
    {
        MonobehaviourHelpers.CheckReferenceSet(this, ApplyButton);
        MonobehaviourHelpers.CheckReferenceSet(this, NextTrackButton);
        MonobehaviourHelpers.CheckReferenceSet(this, PreviousTrackButton);
        MonobehaviourHelpers.CheckReferenceSet(this, TrackScrollBar);
        MonobehaviourHelpers.CheckReferenceSet(this, CurrentRaceModeTitle);
        MonobehaviourHelpers.CheckReferenceSet(this, TrackSelectionBg);
        MonobehaviourHelpers.CheckReferenceSet(this, TrackSelectionToggleGroup);
        MonobehaviourHelpers.CheckReferenceSet(this, TrackViewport);
        MonobehaviourHelpers.CheckReferenceSet(this, DayTimeViewport);
        MonobehaviourHelpers.CheckReferenceSet(this, TimeToggleGroup);
        // Passing true collects toggles on inactive children too, so hidden tracks are still
        // mapped.
        _trackToggles = TrackSelectionToggleGroup.GetComponentsInChildren<Toggle>(true);

        InitTrackTags();
    }

    private void OnEnable()
    {
        ApplyButton.onClick.AddListener(OnApplyButtonClick);
        // Tapping the background behaves like the apply button.
        MainBackgroundButton.onClick.AddListener(OnApplyButtonClick);
        NextTrackButton.onClick.AddListener(OnNextTrackButtonClick);
        PreviousTrackButton.onClick.AddListener(OnPreviousTrackButtonClick);
        DayTimeToggle.onValueChanged.AddListener(OnDaySunsetNightValueChanged);
        SunsetTimeToggle.onValueChanged.AddListener(OnDaySunsetNightValueChanged);
        NightTimeToggle.onValueChanged.AddListener(OnDaySunsetNightValueChanged);

        //toggle changes
        foreach (var toggle in _trackToggles)
        {
            toggle.onValueChanged.AddListener(OnTrackToggleChanged);
        }
    }

    private void OnDisable()
    {
        ApplyButton.onClick.RemoveListener(OnApplyButtonClick);
        MainBackgroundButton.onClick.RemoveListener(OnApplyButtonClick);
        NextTrackButton.onClick.RemoveListener(OnNextTrackButtonClick);
        PreviousTrackButton.onClick.RemoveListener(OnPreviousTrackButtonClick);
        DayTimeToggle.onValueChanged.RemoveListener(OnDaySunsetNightValueChanged);
        SunsetTimeToggle.onValueChanged.RemoveListener(OnDaySunsetNightValueChanged);
        NightTimeToggle.onValueChanged.RemoveListener(OnDaySunsetNightValueChanged);


        //toggle changes
        foreach (var toggle in _trackToggles)
        {
            toggle.onValueChanged.RemoveListener(OnTrackToggleChanged);
        }
    }

    public void UpdateSelectedTrack(GameConstants.Tracks track)
    {
        // Only saves the preference; the toggles are not updated here.
        FSGSingleton<PlayerPreferencesManager>.Instance.SetLastPlayedTrack(track);
    }

    public void Show(bool state)
    {
        // Repeated calls with the same state are ignored, so refresh and focus happen only on a
        // real change.
        if (IsShowing == state) return;

        IsShowing = state;

        if (IsShowing)
        {
            // Setting toggles here fires the enabled listeners whenever a value changes, which
            // writes the same values back to preferences.
            RefreshVisuals();
			GameConstants.ScaleTransfromIfIphoneX(TrackSelectionBg);
		}

        MainBackgroundButton.gameObject.SetActive(state);
        SetFocus(IsShowing);
    }

    public GameObject GetSelectedGameObject()
    {
        return _currentlySelectedObject;
    }

    public void SetFocus(bool state)
    {
        if (state)
        {
            // Keyboard focus always starts on the track viewport.
            CurrentlySelectedObject = TrackViewport.gameObject;
            //  Assign our input handles to this to use controls!
            FSGSingleton<InputManager>.Instance.CurrentActiveInputHandler = this;
        }
        else
        {
            // Only the EventSystem selection is cleared; the input handler registration and the
            // focus field stay as they are.
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    public void OnInputCommand(InputManager.Command command)
    {
        // Commands are ignored without keyboard controls; each command matches at most one of the
        // checks below.
        if (!FSGSingleton<InputManager>.Instance.KeyboardControls) return;

        if (command == InputManager.Command.Left) HandleLeftInput();
        if (command == InputManager.Command.Right) HandleRightInput();
        if (command == InputManager.Command.Up) HandleUpInput();
        if (command == InputManager.Command.Down) HandleDownInput();
        if (command == InputManager.Command.Submit) HandleSubmitInput();
        if (command == InputManager.Command.Escape) HandleEscapeInput();
    }

    // --

    private void OnApplyButtonClick()
    {
		// Choices were already saved as toggles changed, so applying only goes back and plays the
		// close sound.
		FSGSingleton<UIManager>.Instance.ShowPreviousScreen();
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.close);
    }

    private void OnTrackToggleChanged(bool state)
    {
        // Turning off is ignored; the event carries no toggle reference, so the one that is on is
        // found by scanning.
        if (state)
        {
            foreach (var toggle in _trackToggles)
            {
                if (toggle.isOn)
                {
                    // Goes through the UIManager's registered TrackSelectionUI instance, then
                    // plays the tab sound.
                    FSGSingleton<UIManager>.Instance.TrackSelectionUIInstance.UpdateSelectedTrack(_trackTagToggle[toggle].Track);
                    FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.leaderboardtabs);
                }
            }
        }
    }

    private void OnDaySunsetNightValueChanged(bool state)
    {
        // The three time toggles share this handler; whichever one is on decides the time of day
        // that is saved.
        if (state)
        {
            if (DayTimeToggle.isOn) FSGSingleton<PlayerPreferencesManager>.Instance.SetTimeTrack(GameConstants.DayNight.Day);
            if (SunsetTimeToggle.isOn) FSGSingleton<PlayerPreferencesManager>.Instance.SetTimeTrack(GameConstants.DayNight.SunSet);
            if (NightTimeToggle.isOn) FSGSingleton<PlayerPreferencesManager>.Instance.SetTimeTrack(GameConstants.DayNight.Night);
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.leaderboardtabs);
        }
    }

    private void OnPreviousTrackButtonClick()
    {
        // Needs at least one active toggle in the group, otherwise indexing the empty list throws.
        var currentTransform = TrackSelectionToggleGroup.ActiveToggles().ToList()[0].transform;
        var currentSiblingIndex = currentTransform.GetSiblingIndex();
        // Clamped at the first child: pressing previous there reselects the same track.
        if (currentSiblingIndex > 0)
        {
            currentSiblingIndex--;
        }
        // Indexes siblings under the toggles' parent, so every child there must carry a Toggle.
        var previousTransform = currentTransform.parent.GetChild(currentSiblingIndex);
        previousTransform.GetComponent<Toggle>().isOn = true;
        SetCurrentTrackPosition(currentSiblingIndex);
    }

    private void OnNextTrackButtonClick()
    {
        var currentTransform = TrackSelectionToggleGroup.ActiveToggles().ToList()[0].transform;
        var currentSiblingIndex = currentTransform.GetSiblingIndex();
        // Clamped at the last child; with 5 children, index 4 stays 4.
        if (currentSiblingIndex < currentTransform.parent.childCount - 1)
        {
            currentSiblingIndex++;
        }
        var nextTransform = currentTransform.parent.GetChild(currentSiblingIndex);
        nextTransform.GetComponent<Toggle>().isOn = true;
        SetCurrentTrackPosition(currentSiblingIndex);
    }


    // -- Input Handling

    private void HandleLeftInput()
    {
        // Left moves from the time viewport to the apply button, steps to the previous track
        // inside the track group, and among time toggles moves Night to Sunset to Day, turning
        // each on so the choice saves at once; Day has no left neighbour.
        if (CurrentlySelectedObject == DayTimeViewport.gameObject)
        {
            CurrentlySelectedObject = ApplyButton.gameObject;
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.select);
        }
        else if (CurrentlySelectedObject == TrackSelectionToggleGroup.gameObject)
        {
            OnPreviousTrackButtonClick();
        }
        else if (CurrentlySelectedObject == NightTimeToggle.gameObject)
        {
            SunsetTimeToggle.isOn = true;
            CurrentlySelectedObject = SunsetTimeToggle.gameObject;
        }
        else if (CurrentlySelectedObject == SunsetTimeToggle.gameObject)
        {
            DayTimeToggle.isOn = true;
            CurrentlySelectedObject = DayTimeToggle.gameObject;
        }
    }

    private void HandleRightInput()
    {
        // Right mirrors left: the track viewport or apply moves to the time viewport, the group
        // steps to the next track, and time toggles move Day to Sunset to Night.
        if (CurrentlySelectedObject == TrackViewport.gameObject || CurrentlySelectedObject == ApplyButton.gameObject)
        {
            CurrentlySelectedObject = DayTimeViewport.gameObject;
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.select);
        }
        else if (CurrentlySelectedObject == TrackSelectionToggleGroup.gameObject)
        {
            OnNextTrackButtonClick();
        }
        else if (CurrentlySelectedObject == DayTimeToggle.gameObject)
        {
            SunsetTimeToggle.isOn = true;
            CurrentlySelectedObject = SunsetTimeToggle.gameObject;
        }
        else if (CurrentlySelectedObject == SunsetTimeToggle.gameObject)
        {
            NightTimeToggle.isOn = true;
            CurrentlySelectedObject = NightTimeToggle.gameObject;
        }
    }

    private void HandleUpInput()
    {
        // Up returns to the track viewport from the time viewport or apply; down only goes from
        // the track viewport to apply.
        if (CurrentlySelectedObject == DayTimeViewport.gameObject || CurrentlySelectedObject == ApplyButton.gameObject)
        {
            CurrentlySelectedObject = TrackViewport.gameObject;
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.select);
        }
    }

    private void HandleDownInput()
    {
        if (CurrentlySelectedObject == TrackViewport.gameObject)
        {
            CurrentlySelectedObject = ApplyButton.gameObject;
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.select);
        }
    }

    private void HandleSubmitInput()
    {
        // Submit enters the track group or the time toggle that is on, presses apply, or backs out
        // of a group to its viewport.
        if (CurrentlySelectedObject == TrackViewport.gameObject)
        {
            CurrentlySelectedObject = TrackSelectionToggleGroup.gameObject;
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
        }
        else if (CurrentlySelectedObject == DayTimeViewport.gameObject)
        {
            // Needs one time toggle on in TimeToggleGroup, otherwise indexing the empty list
            // throws.
            CurrentlySelectedObject = TimeToggleGroup.ActiveToggles().ToList()[0].gameObject;
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
        }
        else if (CurrentlySelectedObject == ApplyButton.gameObject)
        {
            OnApplyButtonClick();
        }        
        else if (CurrentlySelectedObject == TrackSelectionToggleGroup.gameObject)
        {
            CurrentlySelectedObject = TrackViewport.gameObject;
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.close);
        }
        else if (CurrentlySelectedObject == DayTimeToggle.gameObject || CurrentlySelectedObject == NightTimeToggle.gameObject || CurrentlySelectedObject == SunsetTimeToggle.gameObject)
        {
            CurrentlySelectedObject = DayTimeViewport.gameObject;
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.close);
        }
    }

    private void HandleEscapeInput()
    {
        // Escape backs out of the track group or a time toggle to its viewport; from anywhere else
        // it applies and leaves.
        if (CurrentlySelectedObject == TrackSelectionToggleGroup.gameObject)
        {
            CurrentlySelectedObject = TrackViewport.gameObject;
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.close);
        }
        else if (CurrentlySelectedObject == DayTimeToggle.gameObject || CurrentlySelectedObject == NightTimeToggle.gameObject || CurrentlySelectedObject == SunsetTimeToggle.gameObject)
        {
            CurrentlySelectedObject = DayTimeViewport.gameObject;
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.close);
        }
        else
        {
            OnApplyButtonClick();
        }
    }

    //  --

    private void RefreshVisuals()
    {
        //find the track toggle that is enabled and selected the last track properly
        foreach (var toggle in _trackToggles)
        {
            // If no toggle matches the saved track, every toggle ends off and the scroll position
            // is unchanged.
            if (_trackTagToggle[toggle].Track == FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Tracks.LastPlayedTrack)
            {
                toggle.isOn = true;
                SetCurrentTrackPosition(toggle.transform.GetSiblingIndex());

            }
            else
            {
                toggle.isOn = false;
            }
        }

        // A value outside these three cases leaves the time toggles as they were.
        switch (FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Tracks.LastPlayedTrackDayNight)
        {
            case GameConstants.DayNight.Day:
                DayTimeToggle.isOn = true;
                SunsetTimeToggle.isOn = false;
                NightTimeToggle.isOn = false;
                break;
            case GameConstants.DayNight.SunSet:
                DayTimeToggle.isOn = false;
                SunsetTimeToggle.isOn = true;
                NightTimeToggle.isOn = false;
                break;
            case GameConstants.DayNight.Night:
                DayTimeToggle.isOn = false;
                SunsetTimeToggle.isOn = false;
                NightTimeToggle.isOn = true;
                break;
        }
    }

    private void SetCurrentTrackPosition(int siblingIndex)
    {
        // account for "viewport"
        if (siblingIndex > 0)
        {
            siblingIndex++;
        }

        // With 4 toggles: index 0 gives 0, index 1 becomes 2 giving 0.5, index 3 becomes 4 giving
        // 1.0; Count on the array equals its length.
        var scrollPosition = (float) siblingIndex/(float) _trackToggles.Count();
        TrackScrollBar.horizontalNormalizedPosition = scrollPosition;
    }

    private void InitTrackTags()
    {
        foreach (var toggle in _trackToggles)
        {
            // Add throws on a repeated key, so this must run once per instance, as Awake does.
            _trackTagToggle.Add(toggle, toggle.GetComponent<TrackTag>());
        }
    }
}
