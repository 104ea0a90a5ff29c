/*
 * Shows one player's row in a multiplayer waiting room: nickname, host marker and ready state.
 * Show reads the player's ready flag from the 'RC' custom property and treats a missing flag as
 * not ready. Only the local player's row gets an active ready button. Clicking it sets the local
 * 'RC' property to true so other clients see the state, then locks the button and updates the
 * text.
 */
using ExitGames.Client.Photon;
using FSG.Util.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class WaitingRoomElementHandler : MonoBehaviour
{
    #region Constants
    private const string PRESS_WHEN_READY_TEXT = "Press when ready";
    private const string WAITING_READY_TEXT = "Waiting for player";
    #endregion

    #region Public variables
    public Text NameText;
    public Text HostText;
    public Text ReadyCheckText;
    public Button ReadyCheckButton;
    public Image ReadyStateCheckMarkImage;
    public Color PlayerColor = Color.white;
    public Color DefaultColor = Color.white;

    /// <summary>
    /// Mirrors the 'RC' property as last read in Show or as set by the click.
    /// </summary>
    [HideInInspector]
    public bool ReadyCheckState;
    #endregion

    #region Private Variables
    /// <summary>
    /// True when this row shows the local player. It decides whether the button can be clicked, the
    /// name colour, and which prompt text is shown.
    /// </summary>
    private bool _isPlayer;
    #endregion

    #region Monobehaviour Callbacks

    private void Awake()
    {
        this.CheckReferenceSet(NameText);
        this.CheckReferenceSet(HostText);
        this.CheckReferenceSet(ReadyCheckText);
        this.CheckReferenceSet(ReadyCheckButton);
        this.CheckReferenceSet(ReadyStateCheckMarkImage);
    }

    private void OnEnable()
    {
        ReadyCheckButton.onClick.AddListener(OnReadyCheckButtonClicked);
    }

    private void OnDisable()
    {
        ReadyCheckButton.onClick.RemoveListener(OnReadyCheckButtonClicked);
    }

    #endregion

    #region Public methods
    /// <summary>
    /// Show the right information for the input player
    /// </summary>
    public void Show(PhotonPlayer photonPlayer)
    {
        _isPlayer = photonPlayer == PhotonNetwork.player;

        // A player who has not set the ready state yet is not ready.
        ReadyCheckState = false;
        if (photonPlayer.CustomProperties.ContainsKey("RC"))
        {
            // get the player state and display it
            ReadyCheckState = (bool)photonPlayer.CustomProperties["RC"];
        }
        // The check mark still reflects the previous display, so the bell plays only when a player
        // becomes ready, not on every refresh. SetReadyCheckText must run after this test because
        // it turns the check mark on.
        if (ReadyCheckState && !ReadyStateCheckMarkImage.enabled)
        {
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.multiplayerBell01);
        }

        // Only the local player's row can be clicked, and only until that player is ready.
        ReadyCheckButton.interactable = _isPlayer && !ReadyCheckState;
        NameText.text = photonPlayer.NickName;
        NameText.color = _isPlayer ? PlayerColor : DefaultColor;

        // Display name and press when ready if local player
        SetReadyCheckText();

        // Host will display differently
        HostText.gameObject.SetActive(photonPlayer.IsMasterClient);
    }
    #endregion

    #region Event Methods
    private void OnReadyCheckButtonClicked()
    {
        // Rows for other players ignore the click.
        if (_isPlayer)
        {
            ReadyCheckState = true;
            Hashtable props = new Hashtable
            {
                { "RC", true }
            };
            PhotonNetwork.player.SetCustomProperties(props);

            ReadyCheckButton.interactable = false;
            SetReadyCheckText();
            FSGSingleton<AnalyticsManager>.Instance.SendCustomEvent(AnalyticsConstants.PressedReadyToStartMpRace, null);
        }
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Set the ready check text to display the correct message
    /// </summary>
    private void SetReadyCheckText()
    {
        // Ready rows show the check mark and no text. Other rows show the prompt for the local
        // player, or the waiting text for everyone else, followed by the string from GetEllipse.
        ReadyStateCheckMarkImage.enabled = ReadyCheckState;

        string readyString = string.Format("{0}{1}", _isPlayer ? PRESS_WHEN_READY_TEXT : WAITING_READY_TEXT, FSGSingleton<ApplicationManager>.Instance.GetEllipse());
        ReadyCheckText.text = ReadyCheckState ? string.Empty : readyString;
    }
    #endregion
}
