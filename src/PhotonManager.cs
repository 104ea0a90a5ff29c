using System;
using System.Collections.Generic;
using FSG.Log;
using Photon;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The game's link to the game server: connects while the multiplayer page is open, lists, creates and joins race
/// rooms, and carries the race start, the car spawn, the race end and the restart vote between a room's players.
/// </summary>
public class PhotonManager : FSGPunSingleton<PhotonManager>
{
    #region Constants
    const float TIME_TO_VOTE_RESTART = 20f;

    // Room properties, all shown in the lobby; "S" holds the room's FSGRaceRoom.State.
    const string ROOM_NAME = "N";
    const string ROOM_PASSWORD = "P";
    const string ROOM_TRACK = "T";
    const string ROOM_CAR = "C";
    const string ROOM_TIME = "DN";
    const string ROOM_LAPS = "L";
    const string ROOM_STATE = "S";
    static readonly string[] LOBBY_ROOM_PROPERTIES = { ROOM_NAME, ROOM_PASSWORD, ROOM_TRACK, ROOM_CAR, ROOM_TIME, ROOM_LAPS, ROOM_STATE };
    #endregion

    #region Member Variables
    public static event Action OnJoinedLobbyEvent;
    public static event Action<FSGRaceRoom> OnJoinedRoomEvent;
    public static event Action<PhotonPlayer> OnOtherPlayerJoinedEvent;
    public static event Action<PhotonPlayer> OnOtherPlayerLeftEvent;

    bool _wasOnMultiplayerPage;
    float _timeWithoutInput;
    float _remainingTimeToRestart;
    bool _isRestartTimerRunning;

    public int RemainingTimeToRestart
    {
        get { return Mathf.CeilToInt(_remainingTimeToRestart); }
    }
    #endregion

    #region Unity methods
    void Update()
    {
        // Connects when the multiplayer page opens; a banned player sees the banned screen instead.
        bool isOnMultiplayerPage = FSGSingleton<UIManager>.Instance.ScrollableMainMenuInstance.CurrentScrollableMenu == GameConstants.ScrollableMenu.MultiPlayerCreateRace;
        if (isOnMultiplayerPage && !_wasOnMultiplayerPage && FSGSingleton<PlayFabManager>.Instance.IsBanned)
        {
            FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.BannedWarningScreen);
        }
        else if (isOnMultiplayerPage && !_wasOnMultiplayerPage && !PhotonNetwork.connected && !PhotonNetwork.connecting)
        {
            PhotonNetwork.playerName = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PlayerName;
            PhotonNetwork.ConnectUsingSettings(GameConstants.PHOTON_VERSION_NUMBER);
        }
        _wasOnMultiplayerPage = isOnMultiplayerPage;

        // A player who gives no input for AFK_TIMER seconds in a room is disconnected, so that no lobby join replaces
        // the warning; opening the multiplayer page again connects again.
        _timeWithoutInput = PhotonNetwork.inRoom && !Input.anyKey ? _timeWithoutInput + Time.deltaTime : 0f;
        if (_timeWithoutInput >= GameConstants.AFK_TIMER)
        {
            LeaveRoom();
            PhotonNetwork.Disconnect();
            FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.AFKWarningScreen);
        }

        if (_isRestartTimerRunning)
        {
            _remainingTimeToRestart -= Time.deltaTime;
            if (_remainingTimeToRestart <= 0f)
            {
                _isRestartTimerRunning = false;
                RestartWithVoters();
            }
        }
    }
    #endregion

    #region Public methods
    public List<FSGRaceRoom> GetRooms()
    {
        List<FSGRaceRoom> rooms = new List<FSGRaceRoom>();
        foreach (RoomInfo roomInfo in PhotonNetwork.GetRoomList())
        {
            rooms.Add(ToRaceRoom(roomInfo));
        }
        return rooms;
    }

    /// <summary>
    /// Null outside a room.
    /// </summary>
    public FSGRaceRoom GetCurrentRaceRoom()
    {
        return PhotonNetwork.inRoom ? ToRaceRoom(PhotonNetwork.room) : null;
    }

    /// <summary>
    /// A null or empty password makes a public race. The third part of the room's ID is the race number players see.
    /// </summary>
    public void CreateRoom(string name, string password, GameConstants.Tracks track, GameConstants.CarTypes car, GameConstants.DayNight time, int laps, byte maxPlayers = GameConstants.MULTIPLAYER_DEFAULT_PLAYER_COUNT)
    {
        RoomOptions roomOptions = new RoomOptions
        {
            MaxPlayers = maxPlayers,
            CustomRoomProperties = new Hashtable
            {
                {ROOM_NAME, name},
                {ROOM_PASSWORD, password},
                {ROOM_TRACK, (int)track},
                {ROOM_CAR, (int)car},
                {ROOM_TIME, (int)time},
                {ROOM_LAPS, laps},
                {ROOM_STATE, (int)FSGRaceRoom.State.WaitingRoom}
            },
            CustomRoomPropertiesForLobby = LOBBY_ROOM_PROPERTIES
        };
        PrepareToEnterRoom();
        PhotonNetwork.CreateRoom(string.Format("{0},{1},{2}", track, car, UnityEngine.Random.Range(1, 10000)), roomOptions, null);
    }

    public void JoinRoom(FSGRaceRoom room)
    {
        PrepareToEnterRoom();
        PhotonNetwork.JoinRoom(room.ID);
    }

    /// <summary>
    /// Harmless outside a room: the top bar calls it on every home or restart press.
    /// </summary>
    public void LeaveRoom()
    {
        _isRestartTimerRunning = false;
        PhotonNetwork.LeaveRoom();
    }

    /// <summary>
    /// The best lap as the float "BLT" that the results read; single player races call it too, outside a room.
    /// </summary>
    public void SetBestLapTime(float bestLapTime)
    {
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.player.SetCustomProperties(new Hashtable { { "BLT", bestLapTime } });
        }
    }

    public void RegisterMeToRestart()
    {
        PhotonNetwork.player.SetCustomProperties(new Hashtable { { "WTR", true } });
    }

    public void StartRestartTimer()
    {
        _remainingTimeToRestart = TIME_TO_VOTE_RESTART;
        _isRestartTimerRunning = true;
    }

    public void SendStartRaceRPC(int[] shuffledPlayerIds)
    {
        photonView.RPC("StartRaceRPC", PhotonTargets.All, shuffledPlayerIds);
    }

    public void SendSpawnCarRPC()
    {
        photonView.RPC("SpawnCarRPC", PhotonTargets.All);
    }

    public void SendIRDSStartRaceRPC()
    {
        photonView.RPC("IRDSStartRaceRPC", PhotonTargets.All);
    }

    public void SendEndOfGameMessageRPC()
    {
        photonView.RPC("EndOfGameMessageRPC", PhotonTargets.All);
    }
    #endregion

    #region Photon callbacks
    public override void OnConnectedToMaster()
    {
        PhotonNetwork.JoinLobby();
    }

    public override void OnJoinedLobby()
    {
        if (OnJoinedLobbyEvent != null)
            OnJoinedLobbyEvent();
    }

    public override void OnJoinedRoom()
    {
        _timeWithoutInput = 0f;
        if (OnJoinedRoomEvent != null)
            OnJoinedRoomEvent(GetCurrentRaceRoom());
    }

    public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        OnRoomFailed(AnalyticsConstants.FailedCreatingMPRace, codeAndMsg);
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        OnRoomFailed(AnalyticsConstants.FailedJoiningMPRace, codeAndMsg);
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (OnOtherPlayerJoinedEvent != null)
            OnOtherPlayerJoinedEvent(newPlayer);
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        if (OnOtherPlayerLeftEvent != null)
            OnOtherPlayerLeftEvent(otherPlayer);
        ShowNotEnoughPlayersIfAlone();
    }
    #endregion

    #region RPCs
    /// <summary>
    /// Each player takes the room's race into its preferences, its driver ("D") and grid slot ("GP", its place in the
    /// order) into its properties, and loads the track behind the loading screen. A player left out of the order (one
    /// who did not vote for a restart) leaves the race and the room.
    /// </summary>
    [PunRPC]
    void StartRaceRPC(int[] playerIdsOrder)
    {
        int gridPosition = Array.IndexOf(playerIdsOrder, PhotonNetwork.player.ID);
        if (gridPosition < 0)
        {
            FSGSingleton<ApplicationManager>.Instance.ExitRace(false, false, true);
            LeaveRoom();
            return;
        }

        _isRestartTimerRunning = false;
        FSGRaceRoom room = GetCurrentRaceRoom();
        PlayerPreferencesManager preferences = FSGSingleton<PlayerPreferencesManager>.Instance;
        preferences.SetRaceMode(GameConstants.RaceType.MultiPlayer);
        preferences.SetLastPlayedTrack(room.Track);
        preferences.SetTimeTrack(room.Time);
        preferences.SetPreferredCar(room.Car);
        preferences.SetNumberOfLaps(room.Laps);
        FSGSingleton<ApplicationManager>.Instance.IRDSLoader.gridPosNumber = gridPosition;

        PhotonNetwork.player.SetCustomProperties(new Hashtable
        {
            {"D", (int)preferences.Prefs.Cars.GetDriverForCarType(room.Car)},
            {"GP", gridPosition},
            {"BLT", null},
            {"WTR", null}
        });

        FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.LoadingScreen);
        FSGSingleton<ApplicationManager>.Instance.LoadSceneToStartRace();
    }

    /// <summary>
    /// Each player brings its own car (the prefab named after the car class) into the race as the player's car; the
    /// others' copies arrive through MPAPI.
    /// </summary>
    [PunRPC]
    void SpawnCarRPC()
    {
        PlayerPreferences prefs = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs;
        IRDSStatistics.totalLaps = prefs.Settings.LastLapsCount;
        GameObject car = PhotonNetwork.Instantiate(prefs.Cars.LastPlayedCarType.ToString(), Vector3.zero, Quaternion.identity, 0);
        IRDSCarControllerAI controller = car.GetComponent<IRDSCarControllerAI>();
        controller.GetCarInputs().carPilot = true;
        controller.driverName = prefs.Settings.PlayerName;
        IRDSPlaceCars.instance.RegisterNewCar(controller, false);
        controller.myGridPosition = FSGSingleton<ApplicationManager>.Instance.IRDSLoader.gridPosNumber;
        FSGSingleton<IRDSManagerFSGAssistant>.Instance.OnCarCreated(car, true);

        PhotonNetwork.player.SetCustomProperties(new Hashtable { { "LR", (int)LoadingScreenUI.MultiplayerLoadingState.Spawned } });
    }

    [PunRPC]
    void IRDSStartRaceRPC()
    {
        FSGSingleton<IRDSManagerFSGAssistant>.Instance.StartRace();
    }

    [PunRPC]
    void EndOfGameMessageRPC(PhotonMessageInfo info)
    {
        FSGSingleton<UIManager>.Instance.EndOfGameUIInstance.AddMultiplayerRaceResult(info.sender);
        ShowNotEnoughPlayersIfAlone();
    }
    #endregion

    #region Private methods
    /// <summary>
    /// The player enters under its current name, not ready ("RC", which the waiting room rows read), and without the
    /// last room's loading and result states.
    /// </summary>
    void PrepareToEnterRoom()
    {
        PhotonNetwork.playerName = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PlayerName;
        PhotonNetwork.RemovePlayerCustomProperties(null);
        PhotonNetwork.player.SetCustomProperties(new Hashtable { { "RC", false } });
    }

    FSGRaceRoom ToRaceRoom(RoomInfo roomInfo)
    {
        Hashtable properties = roomInfo.CustomProperties;
        return new FSGRaceRoom
        {
            ID = roomInfo.Name,
            Name = (string)properties[ROOM_NAME],
            Password = (string)properties[ROOM_PASSWORD],
            Track = (GameConstants.Tracks)properties[ROOM_TRACK],
            Car = (GameConstants.CarTypes)properties[ROOM_CAR],
            Time = (GameConstants.DayNight)properties[ROOM_TIME],
            Laps = (int)properties[ROOM_LAPS],
            PlayersInRoom = roomInfo.PlayerCount,
            MaxPlayersInRoom = roomInfo.MaxPlayers,
            Status = (FSGRaceRoom.State)properties[ROOM_STATE]
        };
    }

    void OnRoomFailed(string analyticsEvent, object[] codeAndMsg)
    {
        FSGDebug.LogWarningFormat("Could not enter the room: {0}", codeAndMsg[1]);
        FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(analyticsEvent, null);
        FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.GenericWarning);
    }

    /// <summary>
    /// The multiplayer results tell a player left alone that there is no one to race again.
    /// </summary>
    void ShowNotEnoughPlayersIfAlone()
    {
        EndOfGameUI endOfGameUI = FSGSingleton<UIManager>.Instance.EndOfGameUIInstance;
        if (endOfGameUI.IsShowing && FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.LastRaceMode == GameConstants.RaceType.MultiPlayer && PhotonNetwork.playerList.Length < 2)
        {
            endOfGameUI.ShowNotEnoughPlayers(true);
        }
    }

    /// <summary>
    /// When the vote time is up the master restarts the race with the players who voted ("WTR"); with fewer than two
    /// voters there is no race to restart.
    /// </summary>
    void RestartWithVoters()
    {
        List<int> voterIds = new List<int>();
        foreach (PhotonPlayer player in PhotonNetwork.playerList)
        {
            if (player.CustomProperties.ContainsKey("WTR") && (bool)player.CustomProperties["WTR"])
                voterIds.Add(player.ID);
        }

        if (voterIds.Count < 2)
            FSGSingleton<UIManager>.Instance.EndOfGameUIInstance.ShowNotEnoughPlayers(true);
        else if (PhotonNetwork.isMasterClient)
            SendStartRaceRPC(voterIds.ToArray());
    }
    #endregion
}
