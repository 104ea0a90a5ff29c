/*
 * Shows the room a player has joined: its race settings, a pooled row per player, and a start
 * button for the room's master client. Photon events, subscribed only while enabled, keep the
 * cached room current. Joining stores the room and opens this screen, and other players joining or
 * leaving make it read the room again and play a sound. While showing, it refreshes at once on
 * Show(true) and then every second. Start shuffles the player ids, sets the room's state property
 * to in-game and passes the ids to the start RPC; close shows the please-wait screen and leaves
 * the room.
 */
using System.Collections.Generic;
using FSGUtil;
using FSG.Util.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class MultiPlayerWaitingRoomUI : UIScreen
{
    #region Constants
    /// <summary>
    /// Seconds between refreshes in Update.
    /// </summary>
    const float TIME_TO_WAIT_BETWEEN_WAITING_ROOM_REFRESH = 1f;
    #endregion

    #region Member Variables

    [Header("General elements")]
    public GameObject MainBg;
    public Image CarImage;
    public Image TimeOfDayImage1;
    public Image TimeOfDayImage2;
    public Image TrackImage;
    public Text LapCountText;
    public Text StartRaceText;
    public Button CloseButton;
    public Image PadlockImage;
    public Text ServerNameText;
    public Button StartRaceButton;
    public Text NumberOfPlayersText;
    public Text StartRaceButtonText;

    [Header("Player elements")]
    public VerticalLayoutGroup ScrollViewContentParent;
    public WaitingRoomElementHandler WaitingRoomElementPrefab;

    FSGRaceRoom _joinedRaceRoom;
    float _elapsedTimeSinceLastRefresh;

    /// <summary>
    /// Pool of player rows; rows beyond the current player count are hidden rather than destroyed.
    /// </summary>
    public List<WaitingRoomElementHandler> WaitingRoomElements = new List<WaitingRoomElementHandler>();

    #endregion

    #region Unity methods

    // Use this for initialization
    void Awake()
    {
        MonobehaviourHelpers.CheckReferenceSet(this, MainBg);
        MonobehaviourHelpers.CheckReferenceSet(this, TimeOfDayImage1);
        MonobehaviourHelpers.CheckReferenceSet(this, TimeOfDayImage2);
        MonobehaviourHelpers.CheckReferenceSet(this, CarImage);
        MonobehaviourHelpers.CheckReferenceSet(this, TrackImage);
        MonobehaviourHelpers.CheckReferenceSet(this, CloseButton);
        MonobehaviourHelpers.CheckReferenceSet(this, LapCountText);
        MonobehaviourHelpers.CheckReferenceSet(this, PadlockImage);
        MonobehaviourHelpers.CheckReferenceSet(this, StartRaceText);
        MonobehaviourHelpers.CheckReferenceSet(this, ServerNameText);
        MonobehaviourHelpers.CheckReferenceSet(this, StartRaceButton);
        MonobehaviourHelpers.CheckReferenceSet(this, StartRaceButtonText);
        MonobehaviourHelpers.CheckReferenceSet(this, NumberOfPlayersText);
        MonobehaviourHelpers.CheckReferenceSet(this, ScrollViewContentParent);
        MonobehaviourHelpers.CheckReferenceSet(this, WaitingRoomElementPrefab);
    }

    void OnEnable()
    {
        CloseButton.onClick.AddListener(OnCloseButtonClicked);
        StartRaceButton.onClick.AddListener(OnStartRaceButtonClicked);

        PhotonManager.OnJoinedRoomEvent += OnPlayerJoinedRoom;
        PhotonManager.OnOtherPlayerLeftEvent += OnOtherPlayerLeftRoom;
        PhotonManager.OnOtherPlayerJoinedEvent += OnOtherPlayerJoinedRoom;
    }

    void Update()
    {
        if (IsShowing)
        {
            _elapsedTimeSinceLastRefresh += Time.deltaTime;
            if (_elapsedTimeSinceLastRefresh >= TIME_TO_WAIT_BETWEEN_WAITING_ROOM_REFRESH)
            {
                RefreshWaitingRoomUI();
                // Reset rather than reduced by the interval, so any time over one second is
                // dropped.
                _elapsedTimeSinceLastRefresh = 0;
            }
        }
    }

    void OnDisable()
    {
        CloseButton.onClick.RemoveListener(OnCloseButtonClicked);
        StartRaceButton.onClick.RemoveListener(OnStartRaceButtonClicked);

        PhotonManager.OnJoinedRoomEvent -= OnPlayerJoinedRoom;
        PhotonManager.OnOtherPlayerLeftEvent -= OnOtherPlayerLeftRoom;
        PhotonManager.OnOtherPlayerJoinedEvent -= OnOtherPlayerJoinedRoom;
    }
    #endregion

    #region Public methods

    public void Show(bool state)
    {
        if (state == IsShowing)
            return;

        IsShowing = state;

        if (state)
        {
            // Resetting the timer puts the next Update refresh a full second after this one.
            _elapsedTimeSinceLastRefresh = 0;
            RefreshWaitingRoomUI();
            GameConstants.ScaleTransfromIfIphoneX(MainBg);
        }

        MainBackgroundButton.gameObject.SetActive(state);
    }
    #endregion

    #region Private methods

    void OnPlayerJoinedRoom(FSGRaceRoom room)
    {
        // Stored before ShowUI, because showing the screen refreshes it at once and reads this
        // room.
        _joinedRaceRoom = room;
        FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.MultiPlayerWaitingRoom);
        FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.SuccessJoinMpRoom, new Dictionary<string, object>()
        {
                    {AnalyticsConstants.SelectedTrack, _joinedRaceRoom.Track.Description() },
                    {AnalyticsConstants.SelectedCarType, _joinedRaceRoom.Car.Description() },
                    {AnalyticsConstants.SelectedTime, _joinedRaceRoom.Time.Description() },
                    {AnalyticsConstants.IsPublicOrPrivateRace, _joinedRaceRoom.IsPrivate ? AnalyticsConstants.PrivateRace : AnalyticsConstants.PublicRace }
        });
    }

    void OnOtherPlayerJoinedRoom(PhotonPlayer otherPlayer)
    {
        // Reads the room from PhotonManager again, so the player counts on the next refresh follow
        // the change.
        _joinedRaceRoom = FSGPunSingleton<PhotonManager>.Instance.GetCurrentRaceRoom();
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.multiplayerBell02);
    }

    void OnOtherPlayerLeftRoom(PhotonPlayer otherPlayer)
    {
        _joinedRaceRoom = FSGPunSingleton<PhotonManager>.Instance.GetCurrentRaceRoom();
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.MPleftroom);
    }

    void OnStartRaceButtonClicked()
    {
        //shuffle player ids before sending them to all players

        int[] shuffledPlayerIds = new int[PhotonNetwork.playerList.Length];

        for (int i = 0; i < shuffledPlayerIds.Length; i++)
        {
            shuffledPlayerIds[i] = PhotonNetwork.playerList[i].ID;
        }

        // Fisher-Yates shuffle: position i swaps with a random position from i to the end, since
        // Random.Range excludes the maximum. With ids [1,2,3], i=0 picks from indices 0 to 2 and
        // i=1 picks from 1 to 2. The last slot needs no pass, so the loop stops one early.
        for (int i = 0; i < shuffledPlayerIds.Length - 1; i++)
        {
            int rnd = Random.Range(i,shuffledPlayerIds.Length);
            int temp = shuffledPlayerIds[i];
            shuffledPlayerIds[i] = shuffledPlayerIds[rnd];
            shuffledPlayerIds[rnd] = temp;
        }

        ExitGames.Client.Photon.Hashtable inGameStateProps =
                        new ExitGames.Client.Photon.Hashtable()
                        {
                            {"S",(int)FSGRaceRoom.State.Ingame}
                        };
        // Stores the in-game state in the room's custom properties as the enum's int value under
        // key "S", before the start RPC is sent.
        PhotonNetwork.room.SetCustomProperties(inGameStateProps, null, false);
        FSGPunSingleton<PhotonManager>.Instance.SendStartRaceRPC(shuffledPlayerIds);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);

        FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.HostStartingMPRace, new Dictionary<string, object>
        {
            { AnalyticsConstants.SelectedTrack, _joinedRaceRoom.Track.Description() },
            { AnalyticsConstants.SelectedCarType, _joinedRaceRoom.Car.Description() },
            { AnalyticsConstants.SelectedTime, _joinedRaceRoom.Time.Description() },
            { AnalyticsConstants.IsPublicOrPrivateRace, _joinedRaceRoom.IsPrivate ? AnalyticsConstants.PrivateRace : AnalyticsConstants.PublicRace },
            { AnalyticsConstants.CountOfPlayersInMPRace, PhotonNetwork.playerList.Length }
        });
    }

    void OnCloseButtonClicked()
    {
        // Switches to the please-wait screen before leaving; that screen's lobby-joined handler
        // may later move on to the lobby screen.
        FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.MultiPlayerPleaseWait);
        FSGPunSingleton<PhotonManager>.Instance.LeaveRoom();
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.close);
        FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.LeftLobbyWaitingRoom, null);
    }

    void RefreshWaitingRoomUI()
    {
        bool isMasterClient = PhotonNetwork.isMasterClient;
        // The start button's visibility only changes when the local player has an "RC" property: a
        // true value, or being master client, shows it. Without the key the button keeps its
        // current visibility.
        if (PhotonNetwork.player.CustomProperties.ContainsKey("RC"))
        {
            bool isReady = (bool)PhotonNetwork.player.CustomProperties["RC"];
            StartRaceButton.gameObject.SetActive(isReady || isMasterClient);
        }

        // Non-masters see the waiting text on the button; only the master sees "Start".
        StartRaceButtonText.text = isMasterClient ? "Start" : "Waiting for race host...";

        for (int i = 0; i < WaitingRoomElements.Count; i++)
        {
            WaitingRoomElements[i].gameObject.SetActive(false);
        }

        // Rows map to playerList by index, and new rows are instantiated only when the pool runs
        // out.
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            if (i >= WaitingRoomElements.Count)
            {
                WaitingRoomElementHandler newElement = Instantiate(WaitingRoomElementPrefab, ScrollViewContentParent.transform);
                WaitingRoomElements.Add(newElement);
            }

            WaitingRoomElements[i].Show(PhotonNetwork.playerList[i]);
            if (PhotonNetwork.playerList[i] == PhotonNetwork.player)
            {
                // The local player's row is moved to the front of the layout group, so it shows at
                // the top even though it keeps its pool index.
                WaitingRoomElements[i].transform.SetAsFirstSibling();
            }
            WaitingRoomElements[i].gameObject.SetActive(true);
        }

        // Starting needs the master client and at least two players. For example, a master alone
        // sees the button but can't press it.
        StartRaceButton.interactable = isMasterClient && PhotonNetwork.playerList.Length > 1;
        PadlockImage.enabled = _joinedRaceRoom.IsPrivate;
        CarImage.sprite = FSGSingleton<UIManager>.Instance.GetSpriteForCarType(_joinedRaceRoom.Car, false);
        TrackImage.sprite = FSGSingleton<UIManager>.Instance.GetSpriteForTrack(_joinedRaceRoom.Track, UIManager.TrackIconType.Transparent);
        TimeOfDayImage1.sprite = FSGSingleton<UIManager>.Instance.GetPreferredDayTimeSprite(_joinedRaceRoom.Time, false);
        TimeOfDayImage2.sprite = FSGSingleton<UIManager>.Instance.GetPreferredDayTimeSprite(_joinedRaceRoom.Time, true);
        LapCountText.text = string.Format("<color={0}>{1}</color> LAPS", "#A6F007FF", _joinedRaceRoom.Laps);
        // Without a room name it shows a coloured "RACE" plus the server id; with a name it shows
        // "id : name".
        ServerNameText.text = string.IsNullOrEmpty(_joinedRaceRoom.Name) ? string.Format("<color={0}>RACE {1}</color>", "#A6F007FF", _joinedRaceRoom.ServerID) : string.Format("{0} : {1}", _joinedRaceRoom.ServerID, _joinedRaceRoom.Name);
        // For example, 2 of 4 shows "2 / 4 PLAYERS"; when the two counts match it reads "RACE
        // FULL".
        NumberOfPlayersText.text = _joinedRaceRoom.MaxPlayersInRoom != _joinedRaceRoom.PlayersInRoom ? string.Format("<color={0}>{1} / {2}</color> PLAYERS", "#A6F007FF", _joinedRaceRoom.PlayersInRoom, _joinedRaceRoom.MaxPlayersInRoom) : "RACE FULL";
    }
    #endregion
}
