/*
 * Guards entry to a password-protected multiplayer race room. SetupRaceRoom stores the room and
 * switches to this screen. Submit compares the typed text with the room's password: on a match it
 * shows the lobby and joins the room through PhotonManager, and otherwise it shows an error that
 * is cleared as soon as the text changes. Closing drops the stored room and returns to the lobby.
 */
using FSG.Util.Helpers;
using UnityEngine.UI;

public class PasswordEntryUI : UIScreen
{
    #region Members
    //Variables
    public Button SubmitButton;
    public Button CloseButton;
    public InputField TextInputField;
    public Text FeedbackText;

    /// <summary>
    /// Room chosen in SetupRaceRoom. Submit reads its Password, and closing sets it to null.
    /// </summary>
    private FSGRaceRoom _passwordProtectedRaceRoom;

    private const string PASSWORD_ERROR_TEXT = "Invalid Password";
    #endregion // Variables

    #region UIBehaviour
    private void Awake()
    {
        this.CheckReferenceSet(SubmitButton);
        this.CheckReferenceSet(CloseButton);
        this.CheckReferenceSet(TextInputField);
        this.CheckReferenceSet(FeedbackText);
    }

    private void OnEnable()
    {
        SubmitButton.onClick.AddListener(OnSubmitButtonClicked);
        CloseButton.onClick.AddListener(OnCloseButtonClicked);
        TextInputField.onValueChanged.AddListener(OnInputFieldChanged);
        MainBackgroundButton.onClick.AddListener(OnCloseButtonClicked);
    }


    private void OnDisable()
    {
        SubmitButton.onClick.RemoveListener(OnSubmitButtonClicked);
        CloseButton.onClick.RemoveListener(OnCloseButtonClicked);
        TextInputField.onValueChanged.RemoveListener(OnInputFieldChanged);
        MainBackgroundButton.onClick.RemoveListener(OnCloseButtonClicked);
    }
    #endregion

    #region Public Funcions
    /// <summary>
    /// Set up the input box with the selected race room information.
    /// </summary>
    /// <param name="raceRoomDetails">Race information.</param>
    public void SetupRaceRoom(FSGRaceRoom raceRoomDetails)
    {
        _passwordProtectedRaceRoom = raceRoomDetails;

        // change screen
        FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.MultiPlayerPasswordEntry);
    }

    public void Show(bool state)
    {
        if (IsShowing == state)
        {
            return;
        }

        MainBackgroundButton.gameObject.SetActive(state);
        IsShowing = state;
    }
    #endregion

    #region Event Methods
    private void OnSubmitButtonClicked()
    {
        // string.Compare returns 0 only when the strings are equal under a case-sensitive
        // comparison, so 'Abc' does not match 'abc'.
        if (string.Compare(TextInputField.text, _passwordProtectedRaceRoom.Password) == 0)
        {
            // The lobby screen is shown before the join request is sent.
            FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.MultiPlayerLobby);
            FSGPunSingleton<PhotonManager>.Instance.JoinRoom(_passwordProtectedRaceRoom);
        }
        else
        {
            FeedbackText.text = PASSWORD_ERROR_TEXT;
        }

        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
    }

    private void OnCloseButtonClicked()
    {
        _passwordProtectedRaceRoom = null;
        FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.MultiPlayerLobby);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.close);
    }

    /// <summary>
    /// Any edit clears the error, so a stale 'Invalid Password' never sits beside new input.
    /// </summary>
    private void OnInputFieldChanged(string data)
    {
        FeedbackText.text = string.Empty;
    }
    #endregion Event Methods
}
