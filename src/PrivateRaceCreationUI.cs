/*
 * Collects a name and a password for a private race and passes them to the multiplayer create-race
 * screen. Each field is checked on every change and writes its error into its own feedback text.
 * An empty feedback text means the field is valid, and UpdateSubmitStatus enables Submit only when
 * both are empty. Show reruns both checks so the button reflects any text left from an earlier
 * visit. Submit and close both return to the previous screen.
 */
using FSG.Util.Helpers;
using UnityEngine.UI;

public class PrivateRaceCreationUI : UIScreen
{
    #region Member Variables

    public Button SubmitButton;
    public Button CloseButton;

    public InputField NameInputField;
    public Text NameFeedbackText;

    public InputField PasswordInputField;
    public Text PasswordFeedbackText;

    private const string NAME_BWF_ERROR = "Name not appropriate.";
    private const string NAME_EMPTY_ERROR = "A race name is required.";
    /// <summary>
    /// The password check only counts characters, so any input of exactly four characters clears
    /// this message.
    /// </summary>
    private const string PASSWORD_LENGTH_ERROR = "Password must have 4 digits.";

    #endregion // Variables

    #region UIBehaviour
    private void Awake()
    {
        this.CheckReferenceSet(SubmitButton);
        this.CheckReferenceSet(CloseButton);
        this.CheckReferenceSet(NameInputField);
        this.CheckReferenceSet(NameFeedbackText);
        this.CheckReferenceSet(PasswordInputField);
        this.CheckReferenceSet(PasswordFeedbackText);
    }

    private void OnEnable()
    {
        SubmitButton.onClick.AddListener(OnSubmitButtonClicked);
        CloseButton.onClick.AddListener(OnCloseButtonClicked);
        PasswordInputField.onValueChanged.AddListener(OnPasswordInputChanged);
        NameInputField.onValueChanged.AddListener(OnNameInputChanged);
        MainBackgroundButton.onClick.AddListener(OnCloseButtonClicked);
    }

    private void OnDisable()
    {
        SubmitButton.onClick.RemoveListener(OnSubmitButtonClicked);
        CloseButton.onClick.RemoveListener(OnCloseButtonClicked);
        MainBackgroundButton.onClick.RemoveListener(OnCloseButtonClicked);
        PasswordInputField.onValueChanged.RemoveListener(OnPasswordInputChanged);
        NameInputField.onValueChanged.RemoveListener(OnNameInputChanged);
    }
    #endregion

    #region Public Functions
    /// <summary>
    /// Both checks run when the screen is shown and when it is hidden, before IsShowing changes.
    /// </summary>
    public void Show(bool state)
    {
        if (IsShowing == state)
        {
            return;
        }

        // Update the status of the submit button
        OnNameInputChanged(NameInputField.text);
        OnPasswordInputChanged(PasswordInputField.text);

        MainBackgroundButton.gameObject.SetActive(state);
        IsShowing = state;
    }
    #endregion

    #region Event Methods
    private void OnSubmitButtonClicked()
    {
        // A field that still has an error is passed on as an empty string instead of its text.
        string name = string.IsNullOrEmpty(NameFeedbackText.text) ? NameInputField.text : string.Empty;
        string password = string.IsNullOrEmpty(PasswordFeedbackText.text) ? PasswordInputField.text : string.Empty;

        FSGSingleton<UIManager>.Instance.MultiPlayerCreateRaceUIInstance.SetNamePassword(name, password);

        FSGSingleton<UIManager>.Instance.ShowPreviousScreen();
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
    }

    private void OnCloseButtonClicked()
    {
        FSGSingleton<UIManager>.Instance.ShowPreviousScreen();
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.close);
    }

    private void OnPasswordInputChanged(string pass)
    {
        if (pass.Length == 4)
        {
            PasswordFeedbackText.text = string.Empty;
        }
        else
        {
            PasswordFeedbackText.text = PASSWORD_LENGTH_ERROR;
        }
        UpdateSubmitStatus();
    }

    /// <summary>
    /// The bad-word check runs before the empty check. Flagged text therefore always shows
    /// NAME_BWF_ERROR and plays the error sound, on every change while it stays flagged.
    /// </summary>
    private void OnNameInputChanged(string name)
    {
        bool isAppropriate = !Crosstales.BWF.BWFManager.Contains(name, Crosstales.BWF.Model.ManagerMask.BadWord);
        if (!isAppropriate)
        {
            NameFeedbackText.text = NAME_BWF_ERROR;
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.error);
        }
        else if (string.IsNullOrEmpty(name))
        {
            NameFeedbackText.text = NAME_EMPTY_ERROR;
        }
        else
        {
            NameFeedbackText.text = string.Empty;
        }

        UpdateSubmitStatus();
    }

    /// <summary>
    /// Example: the name 'Sprint' with the password '123' leaves the password message set, so
    /// Submit stays disabled until a fourth character is typed.
    /// </summary>
    private void UpdateSubmitStatus()
    {
        SubmitButton.interactable = string.IsNullOrEmpty(NameFeedbackText.text) && string.IsNullOrEmpty(PasswordFeedbackText.text);
    }
    #endregion Event Methods
}
