/*
 * Shows leaderboards in two steps: first a list of track buttons, built once on the first show,
 * then a table of best lap times for the chosen track and the car of the first active car toggle.
 * Table rows are pooled in _entriesSpawned and reused, growing only when a result needs more rows
 * than are free. A second, single-entry request fills PlayerStaticEntry, which is pinned below the
 * table only when its position is not already listed. Close buttons step back from the table to
 * track selection, and from track selection to the home screen.
 */
using System.Collections.Generic;
using System.Linq;
using FSG.Util.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardsUI : UIScreen
{
	public Button CloseButtonMainScreen;
	public Button CloseButtonContentScreen;

	[Header("Track")]
	public GameObject ScrollViewContent;
	public GameObject TrackSelectionGameObject;
	public GameConstants.Tracks[] TracksWithLeaderboards;
	public LeaderboardTrackSelectionButton TrackItemButton;
	public ToggleGroup CarToggleGroup;


	[Header("Leaderboard Display")]
	public GameObject LeaderboardDisplayGameObject;
	public Text CarText;
	public Image TrackImage;
	public LeaderboardEntryUI LeaderboardEntryTemplate;
	public GameObject LeaderboardContent;
	public GameObject LoadingText;
	public GameObject NoLeaderboardText;
	public LeaderboardEntryUI PlayerStaticEntry;

	public RectTransform LeaderboardScrollView;
	/// <summary>
	/// Height and Y position of the scroll view with the pinned row shown (Retracted) or hidden
	/// (Extended); ShowPlayerStaticEntry applies one pair.
	/// </summary>
	public float RetractedHeight = 220f;
	public float RetractedYPosition = -10f;
	public float ExtendedHeight = 250f;
	public float ExtendedYPosition = -25f;

	List<LeaderboardEntryUI> _entriesSpawned = new List<LeaderboardEntryUI>();
	private static int LEADERBORD_ENTRIES_TO_SHOW = 25;

	/// <summary>
	/// Set by Init so track buttons are instantiated only once, on the first Show(true).
	/// </summary>
	private bool _isInit;

	void Awake()
	{
		this.CheckReferenceSet(CloseButtonContentScreen);
		this.CheckReferenceSet(CloseButtonMainScreen);
		this.CheckReferenceSet(TrackSelectionGameObject);
		this.CheckReferenceSet(TrackItemButton);
		this.CheckReferenceSet(ScrollViewContent);
		this.CheckReferenceSet(CarToggleGroup);
		this.CheckReferenceSet(LeaderboardDisplayGameObject);
		this.CheckReferenceSet(CarText);
		this.CheckReferenceSet(TrackImage);
		this.CheckReferenceSet(LeaderboardEntryTemplate);
		this.CheckReferenceSet(LeaderboardContent);
		this.CheckReferenceSet(LoadingText);
		this.CheckReferenceSet(NoLeaderboardText);
		this.CheckReferenceSet(PlayerStaticEntry);
	}

	void OnEnable()
	{
		CloseButtonContentScreen.onClick.AddListener(OnCloseButtonClick);
		CloseButtonMainScreen.onClick.AddListener(OnCloseButtonClick);
		MainBackgroundButton.onClick.AddListener(OnCloseButtonClick);
	}

	void OnDisable()
	{
		CloseButtonContentScreen.onClick.RemoveListener(OnCloseButtonClick);
		CloseButtonMainScreen.onClick.RemoveListener(OnCloseButtonClick);
		MainBackgroundButton.onClick.RemoveListener(OnCloseButtonClick);
	}

	public void Show(bool state)
	{
		// A repeated call with the current state returns early without touching any panel.
		if(IsShowing == state)
		{
			return;
		}
		IsShowing = state;

		if(IsShowing)
		{
			if (!_isInit)
			{
				Init();
			}
		}

		MainBackgroundButton.gameObject.SetActive(state);
		TrackSelectionGameObject.SetActive(IsShowing);
		// Both showing and hiding reset to track selection with the table hidden.
		LeaderboardDisplayGameObject.SetActive(false);
	}


	public void ShowTrackSelection()
	{
		TrackSelectionGameObject.SetActive(true);
		LeaderboardDisplayGameObject.SetActive(false);
	}

	public void ShowLeaderboard(GameConstants.Tracks selectedTrack)
	{
		// Needs at least one active toggle in CarToggleGroup carrying a CarTag; the first one
		// decides the car.
		GameConstants.CarTypes selectedCar = CarToggleGroup.ActiveToggles().ToList()[0].GetComponent<CarTag>().Car;
		LoadingText.SetActive(true);
		NoLeaderboardText.SetActive(false);
		// The pinned row starts hidden, with the scroll view extended, until the single-entry
		// reply decides.
		ShowPlayerStaticEntry(false);

		// Releases every pooled row so the table reply can reuse them from the start.
		for (int i = 0; i< _entriesSpawned.Count; i++)
		{
			_entriesSpawned[i].IsAvailable = true;
		}

		FSGSingleton<LeaderboardManager>.Instance.GetLeaderboardsData(selectedCar, selectedTrack, (result) =>
		{
			if (result.Count == 0)
			{
				NoLeaderboardText.SetActive(true);
			}

			// For example, with 10 pooled rows and 25 results, 15 new rows are created and all 25
			// are returned.
			List<LeaderboardEntryUI> availableSpawnedEntries = GetAvailableEntries(result.Count);

			for (int i = 0; i < result.Count; i++)
			{
				// Covers the single-entry reply arriving first: a pinned row whose position turns
				// up in the table is hidden so it is not listed twice.
				if (PlayerStaticEntry.isActiveAndEnabled && result[i].Position == PlayerStaticEntry.Position)
				{
					ShowPlayerStaticEntry(false);
				}

				// A used row is what the second callback's Exists check looks for when deciding
				// whether to pin.
				availableSpawnedEntries[i].IsAvailable = false;
				string name = result[i].PlayerName;
				if (string.IsNullOrEmpty(name))
				{
					name = " - ";
				}
				availableSpawnedEntries[i].Setup(result[i].Position, name,  RaceHelpers.FormatTime(result[i].BestLapTime));
			}

			LoadingText.SetActive(false);
		}, false, LEADERBORD_ENTRIES_TO_SHOW);

		FSGSingleton<LeaderboardManager>.Instance.GetLeaderboardsData(selectedCar, selectedTrack, (result) =>
		{
			// Pins only when the reply has exactly one entry and no used table row already shows
			// that position. If the table reply arrives later, the check in the table loop handles
			// the duplicate.
			if(result.Count != 1 || _entriesSpawned.Exists(entry=>!entry.IsAvailable && entry.Position == result[0].Position))
			{
				return;
			}
			PlayerStaticEntry.Setup(result[0].Position, result[0].PlayerName, RaceHelpers.FormatTime(result[0].BestLapTime));
			ShowPlayerStaticEntry(true);
		}, true, 1);

		CarText.text = string.Format("{0}", selectedCar.Description());
		TrackImage.sprite = FSGSingleton<UIManager>.Instance.GetSpriteForTrack(selectedTrack, UIManager.TrackIconType.Transparent);

		TrackSelectionGameObject.SetActive(false);
		LeaderboardDisplayGameObject.SetActive (true);

		FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.AccessLeaderboards, new Dictionary<string, object>{
			{AnalyticsConstants.SelectedCarType, selectedCar.Description()},
			{AnalyticsConstants.SelectedTrack, selectedTrack.Description()}
		});
	}

	private void OnCloseButtonClick()
	{
		// An active track selection means the first step, so close goes home; otherwise the table
		// is showing and close returns to track selection.
		if(TrackSelectionGameObject.gameObject.activeInHierarchy)
		{
			FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.HomeScreen);
		}
		else
		{
			ShowTrackSelection();
		}
		FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.close);
	}

	private void ShowPlayerStaticEntry(bool state)
	{

		if (state)
		{
			LeaderboardScrollView.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, RetractedHeight);
			Vector2 newAnchoredPosition = LeaderboardScrollView.anchoredPosition;
			newAnchoredPosition.y = RetractedYPosition;
			LeaderboardScrollView.anchoredPosition = newAnchoredPosition;

			PlayerStaticEntry.gameObject.SetActive(true);
		}
		else
		{
			LeaderboardScrollView.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, ExtendedHeight);
			Vector2 newAnchoredPosition = LeaderboardScrollView.anchoredPosition;
			newAnchoredPosition.y = ExtendedYPosition;
			LeaderboardScrollView.anchoredPosition = newAnchoredPosition;

			PlayerStaticEntry.gameObject.SetActive(false);
		}
	}

	private void Init()
	{
		for (int i = 0; i < TracksWithLeaderboards.Length; i++)
		{
			GameConstants.Tracks track = TracksWithLeaderboards[i];
			LeaderboardTrackSelectionButton trackItemButton = Instantiate(TrackItemButton, ScrollViewContent.transform);
			trackItemButton.SetUp(track);
		}

		GameConstants.ScaleTransfromIfIphoneX(TrackSelectionGameObject);
		GameConstants.ScaleTransfromIfIphoneX(LeaderboardDisplayGameObject);
		_isInit = true;
	}

	private List<LeaderboardEntryUI> GetAvailableEntries(int amountNeeded)
	{
		List<LeaderboardEntryUI> availableInstances = new List<LeaderboardEntryUI>();
		foreach (LeaderboardEntryUI e in _entriesSpawned)
		{
			if (e.IsAvailable)
			{
				availableInstances.Add(e);
			}
		}
		if (amountNeeded > availableInstances.Count)
		{
			int availableCount = availableInstances.Count;
			// The loop bound uses the count taken before adding, since availableInstances grows
			// inside the loop.
			for (int i = 0; i < amountNeeded - availableCount; ++i)
			{
				LeaderboardEntryUI newInstance = Instantiate(LeaderboardEntryTemplate, LeaderboardContent.transform);
				newInstance.IsAvailable = true;
				_entriesSpawned.Add(newInstance);
				availableInstances.Add(newInstance);
			}
		}

		return availableInstances;
	}
}
