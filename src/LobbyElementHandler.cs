using System.Collections.Generic;
using FSG.MobileFramework.Analytics;
using FSG.Util.Helpers;
using FSG.Util.MonoBehaviourSingletons;
using static GameConstants;
using UnityEngine;
using UnityEngine.UI;
using MonobehaviourHelpers = FSG.Util.Helpers.MonobehaviourHelpers;

/// <summary>
/// One row of the race list. Setup must run before the join button is clicked, because the click
/// handler reads RaceRoom.
/// </summary>
public class LobbyElementHandler : MonoBehaviour
{
    /// <summary>
    /// Holds information about this server
    /// </summary>
    public Text ServerNameText;

    public Image PadlockImage;
    public Image CarImage;
    public Image TrackImage;
    public Image TimeImage1;
    public Image TimeImage2;

    /// <summary>
    /// Text which tells you how many players there are in the race room
    /// </summary>
    public Text NumberOfPlayersText;

    /// <summary>
    /// Text which tells you how many laps the race room is set for.
    /// </summary>
    public Text LapCounterText;
    
    public Button JoinRoomButton;

    [HideInInspector]
    public FSGRaceRoom RaceRoom;

    public const string RACE_FULL_TEXT = "RACE FULL";
    public const string VARIABLE_TEXT_COLOR_HEX = "#A6F007FF";

    /// <summary>
    /// Highlights a ID and a name
    /// 0 - ID
    /// 1 - Name
    /// </summary>
    public const string SERVER_NAME_AND_ID_FORMAT = "{0} : {1}";

    /// <summary>
    /// Highlights a ID - Just the ID of this
    /// 0 - HighlightColor
    /// 1 - ID
    /// </summary>
    public const string SERVER_ID_FORMAT = "<color={0}>RACE {1}</color>";

    /// <summary>
    /// Highlights how many laps are in the race
    /// 0 - HighlightColor
    /// 1 - Lap Amount
    /// </summary>
    public const string LAP_COUNTER_TEXT = "<color={0}>{1}</color> LAPS";

    /// <summary>
    /// Highlights the amount of players in the room. Joinable.
    /// 0 - Highlight Color
    /// 1 - Players In Room
    /// 2 - Max Players In Room
    /// </summary>
    public const string NUMBER_OF_PLAYERS_FORMAT = "<color={0}>{1} / {2}</color> PLAYERS";

    #region Monobehavior Methods

    private void Awake()
    {
        MonobehaviourHelpers.CheckReferenceSet(this, CarImage);

        // Time of day icons
        MonobehaviourHelpers.CheckReferenceSet(this, TimeImage1);
        MonobehaviourHelpers.CheckReferenceSet(this, TimeImage2);
        MonobehaviourHelpers.CheckReferenceSet(this, TrackImage);

        MonobehaviourHelpers.CheckReferenceSet(this, PadlockImage);

        MonobehaviourHelpers.CheckReferenceSet(this, ServerNameText);
        MonobehaviourHelpers.CheckReferenceSet(this, JoinRoomButton);

        MonobehaviourHelpers.CheckReferenceSet(this, LapCounterText);
        MonobehaviourHelpers.CheckReferenceSet(this, NumberOfPlayersText);
    }

    private void OnEnable()
    {
        // The listener is added on enable and removed on disable, so pooled rows that are
        // re-enabled never get a duplicate handler.
        JoinRoomButton.onClick.AddListener(OnJoinRoomButtonClicked);
    }

    private void OnDisable()
    {
        JoinRoomButton.onClick.RemoveListener(OnJoinRoomButtonClicked);
    }

    #endregion

    #region Public Methods

    public void Setup(FSGRaceRoom room)
    {
        RaceRoom = room;

        PadlockImage.enabled = RaceRoom.IsPrivate;

        CarImage.sprite = FSGSingleton<UIManager>.Instance.GetSpriteForCarType(RaceRoom.Car, glowVersion: false);
        TrackImage.sprite =  FSGSingleton<UIManager>.Instance.GetSpriteForTrack(RaceRoom.Track, UIManager.TrackIconType.Transparent);

        // The button is disabled only when the counts are exactly equal. A room reporting more
        // players than its maximum stays joinable.
        JoinRoomButton.interactable = !(room.MaxPlayersInRoom == room.PlayersInRoom);

        TimeImage1.sprite = FSGSingleton<UIManager>.Instance.GetPreferredDayTimeSprite(RaceRoom.Time, glow: false);
        TimeImage2.sprite = FSGSingleton<UIManager>.Instance.GetPreferredDayTimeSprite(RaceRoom.Time, glow: true);

        LapCounterText.text = string.Format(LAP_COUNTER_TEXT, VARIABLE_TEXT_COLOR_HEX, RaceRoom.Laps);
        // This reads the interactable flag set above, so the label and the button always agree on
        // whether the race is full.
        NumberOfPlayersText.text = JoinRoomButton.interactable
            ? string.Format(NUMBER_OF_PLAYERS_FORMAT, VARIABLE_TEXT_COLOR_HEX, RaceRoom.PlayersInRoom,
                RaceRoom.MaxPlayersInRoom)
            : RACE_FULL_TEXT;

        // With no name, the row shows the highlighted ID alone. With a name, it shows the ID and
        // name without highlighting.
        ServerNameText.text = string.IsNullOrEmpty(RaceRoom.Name)
            ? string.Format(SERVER_ID_FORMAT, VARIABLE_TEXT_COLOR_HEX, RaceRoom.ServerID)
            : string.Format(SERVER_NAME_AND_ID_FORMAT, RaceRoom.ServerID, RaceRoom.Name);
    }

    #endregion

    #region Private Methods

    private void OnJoinRoomButtonClicked()
    {
        FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.AttemptJoinMPRace,
            new Dictionary<string, object>
            {
                { AnalyticsConstants.SelectedTrack, RaceRoom.Track.Description() },
                { AnalyticsConstants.SelectedCarType, RaceRoom.Car.Description() },
                {
                    AnalyticsConstants.IsPublicOrPrivateRace,
                    RaceRoom.IsPrivate ? AnalyticsConstants.PrivateRace : AnalyticsConstants.PublicRace
                }
            });

        // A private room opens password entry instead of joining, so the join request is made
        // after the password is given.
        if (RaceRoom.IsPrivate)
        {
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
            FSGSingleton<UIManager>.Instance.PasswordEntryUIInstance.SetupRaceRoom(RaceRoom);
        }
        else
        {
            FSGPunSingleton<PhotonManager>.Instance.JoinRoom(RaceRoom);
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
        }
    }

    #endregion
}
