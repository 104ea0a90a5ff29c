/*
 * Runs the loading screen with a progress bar driven by elapsed time, filling over 5 s in single
 * player or 8.5 s in multiplayer. Once the bar is full and the scene load reaches 0.9, single
 * player activates the scene, while multiplayer publishes Loaded in the local player's Photon "LR"
 * property. In multiplayer, one row per player is refreshed each second, and each stage waits
 * until every remaining row is in that state. All Loaded activates the scene, all Activated lets
 * the master client send the spawn RPC, and all Spawned the start-race RPC. Disconnected or
 * long-lagging players are dropped from the wait.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using FSG.Util.Helpers;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class LoadingScreenUI : UIScreen
{
	/// <summary>
	/// Stored as ints in each player's Photon "LR" property. The kick check compares states by
	/// order, so Connecting through Spawned must stay ascending.
	/// </summary>
	public enum MultiplayerLoadingState
	{
		Connecting,
		Loading,
		Loaded,
		Activated,
		Spawned,
		Disconnected
	}

	public Text LoadingTipText;
	public Image TrackIconImage;
	public Image ProgressFillImage;
	public Text LoadingPercentageText;
	public Scrollbar ProgressBarScrollbar;
	public Image ProgressBarLoadingGlowImage;
	public ScrollRect MultiplayerScrollRect;
	public GameObject MultiplayerScrollViewContentParent;
	public LoadingScreenElementHandler MultiplayerHandlerPrefab;

	/// <summary>
	/// Armed just before multiplayer scene activation so the next active-scene change publishes
	/// Activated once.
	/// </summary>
	public bool HandleOnActivateScene
	{
		set
		{
			_handleOnActivateScene = value;
		}
	}

	/// <summary>
	/// Seconds since Show(true); divided by _timeToLoad to get the bar progress.
	/// </summary>
	private float _elapsedTimeFakeLoading = 0;
	private float _timeToLoad = TIME_TO_LOAD_SP;
	private float _elapsedTimeMPRefresh;
	private int _counterBeforeKickNonReadyPeople;
	private bool _shouldRefreshMPUI = false;
	private bool _handleOnActivateScene = false;
	/// <summary>
	/// Stage flags: each is cleared when its action fires and the next one is set, so scene
	/// activation, the spawn RPC and the start RPC each run once per load.
	/// </summary>
	private bool _isWaitingToActivateScene = false;
	private bool _isWaitingToSpawnCar = false;
	private bool _isWaitingToStartRace = false;
    private List<LoadingScreenElementHandler> _MPHandlerInstances = new List<LoadingScreenElementHandler>();
	/// <summary>
	/// Players dropped from the wait; kept so ClearMultiplayer can destroy their rows and report
	/// how many there were.
	/// </summary>
	private List<LoadingScreenElementHandler> _MPDisconnectedHandlers = new List<LoadingScreenElementHandler>();
	private const float _glowSpeed = 1.5f;
	private const float TIME_TO_LOAD_SP = 5f;
	private const float TIME_TO_LOAD_MP = 8.5f;
	private const int ATTEMPTS_BEFORE_MP_KICK = 40;
	private const float MULTIPLAYER_REFRESH_RATE = 1f;

	void Awake()
	{
		this.CheckReferenceSet(LoadingTipText);
		this.CheckReferenceSet(TrackIconImage);
		this.CheckReferenceSet(ProgressFillImage);
		this.CheckReferenceSet(ProgressBarScrollbar);
		this.CheckReferenceSet(LoadingPercentageText);
		this.CheckReferenceSet(ProgressBarLoadingGlowImage);
		this.CheckReferenceSet(MultiplayerScrollRect);
		this.CheckReferenceSet(MultiplayerHandlerPrefab);
		this.CheckReferenceSet(MultiplayerScrollViewContentParent);
	}

	void OnEnable()
	{
		SceneManager.activeSceneChanged += OnActiveSceneChanged;
	}

	void Update()
	{
		if(!IsShowing)
		{
			return;
		}

		_elapsedTimeFakeLoading += Time.deltaTime;
		// For example, 2.5 s into an 8.5 s multiplayer load gives about 0.29, shown as 29%.
		float storedProgress = Mathf.Clamp01(_elapsedTimeFakeLoading / _timeToLoad);

		ProgressFillImage.fillAmount = storedProgress;
		// The scrollbar handle trails the fill by 0.1, so it reads 0.9 when the bar is full.
		ProgressBarScrollbar.value = storedProgress - 0.1f;
		LoadingPercentageText.text = string.Format("{0:0}%", storedProgress * 100f);

		// Glow alpha swings between 0.6 and 1.0, and the glow is hidden once the bar is full.
		float storedPingPong = Mathf.PingPong(Time.time / _glowSpeed , 0.4f);
		ProgressBarLoadingGlowImage.color = new Color(1f, 1f, 1f, storedPingPong + 0.6f);
		ProgressBarLoadingGlowImage.enabled = storedProgress < 1f;

		if (storedProgress == 1f && FSGSingleton<ApplicationManager>.Instance.SceneLoadingRoutine != null && FSGSingleton<ApplicationManager>.Instance.SceneLoadingRoutine.progress >= 0.9f)
		{
			if(FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.LastRaceMode == GameConstants.RaceType.MultiPlayer) // Activates scene in MP after network message is received for all Players
			{
				// Moves only from Loading to Loaded, so the property is written once and a later
				// Activated is not overwritten.
				if ((MultiplayerLoadingState)PhotonNetwork.player.AllProperties["LR"] == MultiplayerLoadingState.Loading)
				{
					Hashtable ht = new Hashtable() {{"LR", (int)MultiplayerLoadingState.Loaded}};
					PhotonNetwork.player.SetCustomProperties(ht);
				}
			}
			else
			{
				FSGSingleton<ApplicationManager>.Instance.ActivateSceneNow();
			}
		}

		if(_shouldRefreshMPUI)
		{
			_elapsedTimeMPRefresh += Time.deltaTime;
			if(_elapsedTimeMPRefresh >= MULTIPLAYER_REFRESH_RATE)
			{
				RefreshLoadingScreenMP();
				_elapsedTimeMPRefresh = 0f;
			}
		}
	}

	void OnDisable()
	{
		SceneManager.activeSceneChanged -= OnActiveSceneChanged;
	}

	public void Show(bool state)
	{
        if (IsShowing == state)
        {
            return;
        }
        IsShowing = state;
		MainBackgroundButton.gameObject.SetActive(state);

		// Rows from the previous load are destroyed on both show and hide.
		ClearMultiplayer();

        if (IsShowing)
		{
			_elapsedTimeFakeLoading = 0.0f;
			LoadingTipText.text = GameConstants.GetRandomLoadingTip();
			TrackIconImage.sprite = FSGSingleton<UIManager>.Instance.GetSpriteForTrack(FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Tracks.LastPlayedTrack, UIManager.TrackIconType.Transparent);

			bool isMP = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.LastRaceMode == GameConstants.RaceType.MultiPlayer;
			_timeToLoad = isMP ? TIME_TO_LOAD_MP : TIME_TO_LOAD_SP;
			MultiplayerScrollRect.gameObject.SetActive(isMP);
			if (isMP)
			{
				SetupMultiplayer();

            }
        }
    }

	private void OnActiveSceneChanged(Scene previousScene, Scene newScene)
	{
		if(_handleOnActivateScene)
		{
			_handleOnActivateScene = false;
			Hashtable ht = new Hashtable() {{"LR", (int)MultiplayerLoadingState.Activated}};
			PhotonNetwork.player.SetCustomProperties(ht);
		}
	}

    private void SetupMultiplayer()
	{
		// Marks the local player Loading, which the Update check requires before it publishes
		// Loaded.
		Hashtable customProperties = new Hashtable() {{"LR", (int)MultiplayerLoadingState.Loading}};
		PhotonNetwork.player.SetCustomProperties(customProperties);

		for(int i = 0; i < PhotonNetwork.playerList.Length; ++i)
		{
			LoadingScreenElementHandler newInstance = Instantiate<LoadingScreenElementHandler>(MultiplayerHandlerPrefab, MultiplayerScrollViewContentParent.transform);
			newInstance.Setup(PhotonNetwork.playerList[i]);
			if(PhotonNetwork.playerList[i] == PhotonNetwork.player)
			{
				// The local player's row is moved to the top of the list.
				newInstance.transform.SetAsFirstSibling();
			}
			_MPHandlerInstances.Add(newInstance);
		}

		_counterBeforeKickNonReadyPeople = 0;
        _elapsedTimeMPRefresh = MULTIPLAYER_REFRESH_RATE;
        _isWaitingToActivateScene = true;
        _isWaitingToSpawnCar = false;
        _isWaitingToStartRace = false;
        _shouldRefreshMPUI = true;
	}

    private void RefreshLoadingScreenMP()
    {
        int loadedCount = 0;
        int activatedCount = 0;
        int spawnedCount = 0;
		// Refreshes happen once per second, so after 40 of them, about 40 s, every player still
		// behind the local player is dropped from the wait.
		_counterBeforeKickNonReadyPeople++;

		List<LoadingScreenElementHandler> flagForRemoval = new List<LoadingScreenElementHandler>();
        foreach (LoadingScreenElementHandler elementHandler in _MPHandlerInstances)
        {
            elementHandler.Refresh();
            switch (elementHandler.State)
            {
                case MultiplayerLoadingState.Loaded:
                    loadedCount++;
                    break;
                case MultiplayerLoadingState.Activated:
                    activatedCount++;
                    break;
                case MultiplayerLoadingState.Spawned:
                    spawnedCount++;
                    break;
            }

			// For example, at the 40th refresh, with the local player Loaded, a peer still Loading
			// is dropped. The counter keeps rising, so from then on any lagging peer is dropped at
			// its next refresh.
			if(elementHandler.State == MultiplayerLoadingState.Disconnected || (_counterBeforeKickNonReadyPeople >= ATTEMPTS_BEFORE_MP_KICK && elementHandler.State < (MultiplayerLoadingState)PhotonNetwork.player.AllProperties["LR"]))
			{
				flagForRemoval.Add(elementHandler);
			}
        }

		// Removal waits until after the loop because changing _MPHandlerInstances inside the
		// foreach would throw.
		foreach(LoadingScreenElementHandler element in flagForRemoval)
		{
			_MPHandlerInstances.Remove(element);
			_MPDisconnectedHandlers.Add(element);
		}

        // Compared with the count after removals, so dropped players no longer hold a stage back.
        if (loadedCount == _MPHandlerInstances.Count && _isWaitingToActivateScene)
        {
            _isWaitingToActivateScene = false;
            // Sets the flag through UIManager's loading screen instance, arming
            // OnActiveSceneChanged there to publish Activated.
            FSGSingleton<UIManager>.Instance.LoadingScreenUIInstance.HandleOnActivateScene = true;
            FSGSingleton<ApplicationManager>.Instance.ActivateSceneIn( 0.5f);
            _isWaitingToSpawnCar = true;
            FSG.Log.FSGDebug.LogFormat("Ready count {0} equal to MP Handlers & waiting to activate scene", loadedCount);

        }

        // Only the master client sends the spawn and start RPCs; on other clients the refresh
        // keeps running until the screen is hidden.
        if (PhotonNetwork.isMasterClient)
        {
            if (activatedCount == _MPHandlerInstances.Count && _isWaitingToSpawnCar)
            {
                _isWaitingToSpawnCar = false;
                _isWaitingToStartRace = true;
                FSGPunSingleton<PhotonManager>.Instance.SendSpawnCarRPC();
                FSG.Log.FSGDebug.LogFormat("activatedCount count {0} equal to MP Handlers & _isWaitingToSpawnCar & is MC", activatedCount);
            }

            if (spawnedCount == _MPHandlerInstances.Count && _isWaitingToStartRace)
            {
                _shouldRefreshMPUI = false;
                _isWaitingToStartRace = false;
                FSGPunSingleton<PhotonManager>.Instance.SendIRDSStartRaceRPC();
                FSG.Log.FSGDebug.LogFormat("spawnedCount count {0} equal to MP Handlers & _isWaitingToStartRace & is MC", spawnedCount);
            }
        }
	}

	private void ClearMultiplayer()
	{
		foreach (LoadingScreenElementHandler element in _MPHandlerInstances)
		{
			Destroy(element.gameObject);
		}
		foreach (LoadingScreenElementHandler element in _MPDisconnectedHandlers)
		{
			Destroy(element.gameObject);
		}

		// The timed-out count is reported only by the master client while still in a room.
		if(_MPDisconnectedHandlers.Count > 0 && PhotonNetwork.inRoom && PhotonNetwork.isMasterClient)
		{
			FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.MPTimedOutPlayers, new Dictionary<string,object>{
				{ AnalyticsConstants.MPTimedOutPlayerCount, _MPDisconnectedHandlers.Count }
			});
		}

		_MPHandlerInstances.Clear();
		_MPDisconnectedHandlers.Clear();
	}
}
