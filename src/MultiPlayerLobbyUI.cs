/*
 * Shows the multiplayer lobby: a pooled list of joinable races, network totals, a count of races
 * hidden by the player's filters and a join-random button. Show(true) dims the content and
 * refreshes at once. Update then refreshes every second while this screen, the create-race screen
 * or the filter screen is current, and undims the content from the third refresh on. Each refresh
 * hides all rows, then reuses or adds rows for waiting rooms that pass ShouldFilterRoom. The
 * join-random button is enabled only when a shown public row can be joined.
 */
using System;
using System.Collections.Generic;
using FSG.Util.Helpers;
using FSGUtil;
using UnityEngine;
using UnityEngine.UI;

public class MultiPlayerLobbyUI : UIScreen
{
    #region Constants

    const string CONNECTING_TEXT = "Connecting";
    /// <summary>
    /// Seconds between refreshes; Update compares it with the summed Time.deltaTime.
    /// </summary>
    const float TIME_TO_WAIT_BETWEEN_LOBBY_REFRESH = 1f;

    const string LOBBY_STATUS_FORMAT = "{0} ONLINE PLAYERS/ {1} RACES IN PROGRESS";
    /// <summary>
    /// Used when exactly one room exists, so the text reads RACE rather than RACES.
    /// </summary>
    const string LOBBY_STATUS_FORMAT_1RACE = "{0} ONLINE PLAYERS/ 1 RACE IN PROGRESS";

    #endregion

    #region Member Variables

    public Text LobbyStatusText;
    public Text FilteredRacesText;
    public Text CurrentLobbyStatsText;

    public Button JoinRandomGameButton;
    public ScrollRect LobbyElementsScrollView;
    public CanvasGroup ContentCanvasGroup;
    public ContentSizeFitter LobbyContentParent;
    public LobbyElementHandler LobbyElementPrefab;

    /// <summary>
    /// Counts refreshes since the last Show(true). At 3 the content is undimmed, which with a
    /// one-second interval is about two seconds after showing: refresh 1 happens in Show, and
    /// refreshes 2 and 3 come from Update.
    /// </summary>
    int _lobbyRefreshCount;
    int _filteredRacesCount;
    float _elapsedTimeSinceLastLobbyRefresh;

    /// <summary>
    /// Pool of room rows; rows beyond the shown rooms are hidden, not destroyed, and keep their
    /// last room.
    /// </summary>
    public List<LobbyElementHandler> LobbyElements = new List<LobbyElementHandler>();

    #endregion

    #region Unity methods

    // Use this for initialization
    void Awake()
    {
        MonobehaviourHelpers.CheckReferenceSet(this, LobbyStatusText);
        MonobehaviourHelpers.CheckReferenceSet(this, FilteredRacesText);
        MonobehaviourHelpers.CheckReferenceSet(this, LobbyElementPrefab);
        MonobehaviourHelpers.CheckReferenceSet(this, LobbyContentParent);
        MonobehaviourHelpers.CheckReferenceSet(this, JoinRandomGameButton);
        MonobehaviourHelpers.CheckReferenceSet(this, CurrentLobbyStatsText);
        MonobehaviourHelpers.CheckReferenceSet(this, ContentCanvasGroup);
        MonobehaviourHelpers.CheckReferenceSet(this, LobbyElementsScrollView);
    }

    void OnEnable()
    {
        JoinRandomGameButton.onClick.AddListener(OnJoinRandomGameButtonClicked);
    }

    void Update()
    {
        // Refreshing also goes on while the create-race or filter screen is current, not only
        // while this screen shows.
        if (IsShowing || FSGSingleton<UIManager>.Instance.CurrentUIScreen == UIManager.UIScreen.MultiPlayerCreateRace || FSGSingleton<UIManager>.Instance.CurrentUIScreen == UIManager.UIScreen.MultiPlayerFilter)
        {
            _elapsedTimeSinceLastLobbyRefresh += Time.deltaTime;
            if (_elapsedTimeSinceLastLobbyRefresh >= TIME_TO_WAIT_BETWEEN_LOBBY_REFRESH)
            {
                RefreshLobbyUI();
                if (_lobbyRefreshCount >= 3)
                {
                    SetContentVisibility(true);
                }
                // Reset rather than reduced by the interval, so any time over one second is
                // dropped.
                _elapsedTimeSinceLastLobbyRefresh = 0f;
            }
        }
    }

    void OnDisable()
    {
        JoinRandomGameButton.onClick.RemoveListener(OnJoinRandomGameButtonClicked);
    }

    #endregion

    #region Public methods

    public void Show(bool state)
    {
        if (IsShowing == state)
            return;

        IsShowing = state;

        if (IsShowing)
        {
            _lobbyRefreshCount = 0;
            _elapsedTimeSinceLastLobbyRefresh = 0;

            // Content stays at half alpha and non-interactable until Update's third refresh, so
            // rows can't be clicked during the first refreshes.
            SetContentVisibility(false);

            RefreshLobbyUI();
        }
            

        MainBackgroundButton.gameObject.SetActive(state);

        if(state)
        {
            FSGSingleton<UIManager>.Instance.MultiplayerUIInstance.TopTitleImage.sprite = FSGSingleton<UIManager>.Instance.MultiplayerUIInstance.TitleLobbySprite;
        }
    }

    public void RefreshLobbyUI()
    {
        _lobbyRefreshCount++;
        _filteredRacesCount = 0; //re-set all room filtered count first

        // Every pooled row is hidden first and only the rows filled below are shown again, so rows
        // for rooms that are gone stay hidden.
        for (int i = 0; i < LobbyElements.Count; i++)
        {
            LobbyElements[i].gameObject.SetActive(false);
        }

        // Outside the lobby no room list is read. The connecting text, zero totals and the hidden
        // list and button stay until a later refresh finds the lobby joined.
        if (!PhotonNetwork.insideLobby)
        {
            SetConnectingToLobbyText();
            JoinRandomGameButton.gameObject.SetActive(false);
            LobbyElementsScrollView.gameObject.SetActive(false);
            CurrentLobbyStatsText.text = string.Format(LOBBY_STATUS_FORMAT, 0, 0);
            FilteredRacesText.text = string.Empty;
        }
        else
        {
            List<FSGRaceRoom> rooms = FSGPunSingleton<PhotonManager>.Instance.GetRooms();
            int roomCount = 0;
            // Rooms not in the waiting state are skipped without being counted; filtered waiting
            // rooms are counted but get no row.
            for (int i = 0; i < rooms.Count; i++)
            {
                if (rooms[i].Status != FSGRaceRoom.State.WaitingRoom)
                    continue;

                if (ShouldFilterRoom(rooms[i]))
                {
                    _filteredRacesCount++;
                    continue;
                }

                if (i >= LobbyElements.Count)
                {
                    LobbyElementHandler newElement = Instantiate(LobbyElementPrefab, LobbyContentParent.transform);
                    LobbyElements.Add(newElement);
                }

                // roomCount indexes the rows, so shown rows stay packed at the front of the pool.
                // For example, rooms [in game, waiting, waiting] fill rows 0 and 1.
                LobbyElements[roomCount].Setup(rooms[i]);
                LobbyElements[roomCount].gameObject.SetActive(true);
                roomCount++;
            }

            // Runs after the rows are set up, because it reads which rows are active.
            RefreshJoinRandomButton();

            // The totals come from the network counts of all rooms and players, not from the rows
            // shown.
            if (PhotonNetwork.countOfRooms == 1)
            {
                CurrentLobbyStatsText.text = string.Format(LOBBY_STATUS_FORMAT_1RACE, PhotonNetwork.countOfPlayers);
            }
            else
            {
                CurrentLobbyStatsText.text = string.Format(LOBBY_STATUS_FORMAT, PhotonNetwork.countOfPlayers, PhotonNetwork.countOfRooms);
            }
            // For example, 1 gives "1 FILTERED RACE", while 0 or 3 give "0 FILTERED RACES" or "3
            // FILTERED RACES".
            FilteredRacesText.text = string.Format("{0} FILTERED {1}", _filteredRacesCount, _filteredRacesCount == 1 ? "RACE" : "RACES");
            ShowEmptyLobby(roomCount == 0);
        }
    }

    #endregion

    #region Private methods

    void SetConnectingToLobbyText()
    {
        // Called on each refresh while outside the lobby, so the ellipsis part is read again once
        // per second.
        LobbyStatusText.text = string.Format("{0}{1}", CONNECTING_TEXT, FSGSingleton<ApplicationManager>.Instance.GetEllipse());
    }

    void RefreshJoinRandomButton()
    {
        // Enables the button if any row is active, public and has an interactable join button, and
        // disables it otherwise. Inactive pooled rows are skipped because they still hold their
        // last room.
        foreach (LobbyElementHandler element in LobbyElements)
        {
            // button interactable only if lobby is interactable
            if (element.isActiveAndEnabled && !element.RaceRoom.IsPrivate && element.JoinRoomButton.interactable)
            {
                JoinRandomGameButton.interactable = true;
                return;
            }
        }
        JoinRandomGameButton.interactable = false;
    }

    public void OnJoinRandomGameButtonClicked()
    {
        // Refreshes first, so the candidate rows match the current room list and filter settings.
        RefreshLobbyUI();
        List<FSGRaceRoom> filteredAvailableRooms = new List<FSGRaceRoom>();
        foreach (LobbyElementHandler element in LobbyElements)
        {
            // Pooled rows keep their last room even while inactive, so only shown, joinable rows
            // count, as in RefreshJoinRandomButton, and the room is checked again for filters here.
            if (element.isActiveAndEnabled && !element.RaceRoom.IsPrivate && element.JoinRoomButton.interactable && !ShouldFilterRoom(element.RaceRoom))
            {
                filteredAvailableRooms.Add(element.RaceRoom);
            }
        }
        // With no candidate nothing happens: no join, no sound and no analytics event.
        if (filteredAvailableRooms.Count == 0)
            return;
        // Unity's integer Random.Range excludes the maximum, so the index is always inside the
        // list.
        int randomRoomIndex = UnityEngine.Random.Range(0, filteredAvailableRooms.Count);
        FSGRaceRoom randomRoom = filteredAvailableRooms[randomRoomIndex];
        FSGPunSingleton<PhotonManager>.Instance.JoinRoom(randomRoom);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
        FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.ClickedJoinRandomRace, null);
    }

    bool ShouldFilterRoom(FSGRaceRoom room)
    {
        // Checks run in order: private filter, then car filter, then track filter, and the first
        // one that hides the room returns true. A room whose car and track have no filter entry is
        // not hidden.
        bool shouldFilterRoom = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PrivateRaceFilterState && room.IsPrivate;

        if (shouldFilterRoom)
            return shouldFilterRoom;

        foreach (PlayerPreferences.SettingsData.CarFilter carFilter in FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.CarFilters)
        {
            // Because of the break, only the first entry for the room's car counts, and its State
            // decides.
            if (carFilter.CarType == room.Car)
            {
                shouldFilterRoom |= carFilter.State;
                break;
            }
        }

        if (shouldFilterRoom)
            return shouldFilterRoom;

        foreach (PlayerPreferences.SettingsData.TrackFilter trackFilter in FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.TrackFilters)
        {
            if (trackFilter.Track == room.Track)
            {
                shouldFilterRoom |= trackFilter.State;
                break;
            }
        }

        return shouldFilterRoom;
    }

    void ShowEmptyLobby(bool state)
    {
        LobbyElementsScrollView.gameObject.SetActive(!state);
        JoinRandomGameButton.gameObject.SetActive(!state);
        // Clears the status text when rows are shown, so an earlier connecting or empty message
        // disappears.
        LobbyStatusText.text = state ? "No races available right now." : string.Empty;
    }

    void SetContentVisibility(bool state)
    {
        // Dimmed content is half transparent and its controls don't respond.
        ContentCanvasGroup.alpha = state ? 1f : 0.5f;
        ContentCanvasGroup.interactable = state;
    }
    #endregion
}
