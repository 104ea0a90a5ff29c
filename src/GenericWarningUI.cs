/*
 * Shows one popup screen whose title and body text change for each kind of warning: AFK, generic
 * error, failed career series, ban, or a career reset confirmation. Each Show method makes the
 * screen visible through Show, sets the texts and hides the Yes/No buttons, except for the reset
 * prompt. Listeners are added in OnEnable and removed in OnDisable, so they are attached only
 * while the object is active. Closing or answering No goes to the career screen or the home
 * screen, depending on the previous screen.
 */
using UnityEngine;
using UnityEngine.UI;
using FSG.Util.Helpers;
using PlayFab;

public class GenericWarningUI : UIScreen
{
    public Text TitleText;
    public Text CentreText;
    public Button NoButton;
    public Button YesButton;
    public Button CloseButton;

    void Awake()
    {
        this.CheckReferenceSet(TitleText);
        this.CheckReferenceSet(CentreText);
        this.CheckReferenceSet(NoButton);
        this.CheckReferenceSet(YesButton);
        this.CheckReferenceSet(CloseButton);
    }

    void OnEnable()
    {
        NoButton.onClick.AddListener(OnNoButtonClicked);
        YesButton.onClick.AddListener(OnYesButtonClicked);
        CloseButton.onClick.AddListener(OnCloseButtonClicked);
    }

    void OnDisable()
    {
        NoButton.onClick.RemoveListener(OnNoButtonClicked);
        YesButton.onClick.RemoveListener(OnYesButtonClicked);
        CloseButton.onClick.RemoveListener(OnCloseButtonClicked);
    }

    public void ShowAFK(bool state)
    {
        // Unlike the other Show methods, this one can also hide the popup. The texts are written
        // either way, but the error sound plays only when showing.
        Show(state);

        TitleText.text = "AFK";
        ShowActionButtons(false);
        if (state) FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.error);
        CentreText.text = "You have been away for too long. Try again later.";
    }

    public void ShowGenericWarning()
    {
        Show(true);
        ShowActionButtons(false);
        TitleText.text = "Something went wrong";
        CentreText.text = "Please try again later.";
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.error);
    }

    public void ShowFailedCareerSeries()
    {
        Show(true);
        ShowActionButtons(false);
        TitleText.text = "Failed Career Series";
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.error);
        CentreText.text = "You need to finish first to proceed to the next career series.  \nBest of luck!";
        // Besides showing the message, this moves the career status back to InRaces.
        CareerModeManager.Instance.CurrentCareerStatus = CareerModeManager.CareerStatus.InRaces;
    }

    public void ShowBannedScreen()
    {
        Show(true);
        ShowActionButtons(false);
        TitleText.text = "You're banned";
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.error);
        CentreText.text = "You may still practice but can't post leaderboard results, race online or career races.";
    }

    public void ShowResetCareerModeScreen()
    {
        Show(true);
        ShowActionButtons(true);
        TitleText.text = "Reset Career Progress?";
        CentreText.text = "This cannot be undone.";
        NoButton.interactable = true;
        // Confirming is possible only while the PlayFab client is logged in; No is always enabled.
        YesButton.interactable = PlayFabClientAPI.IsClientLoggedIn();
    }

    private void Show(bool state)
    {
        // Returns early when the popup is already in the requested state; the background button
        // and IsShowing are switched together.
        if (IsShowing == state) return;
        MainBackgroundButton.gameObject.SetActive(state);
        IsShowing = state;
    }

    private void OnCloseButtonClicked()
    {
        if (FSGSingleton<UIManager>.Instance.PreviousUIScreen == UIManager.UIScreen.EndOfGameCareer) FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.CareerScreen);
        else FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.HomeScreen);

        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.close);
    }

    private void ShowActionButtons(bool state)
    {
        NoButton.gameObject.SetActive(state);
        YesButton.gameObject.SetActive(state);
    }

    #region BUTTON_LISTENERS

    private void OnNoButtonClicked()
    {
        OnCloseButtonClicked();
    }
    private void OnYesButtonClicked()
    {
        // Both buttons stay disabled after the reset call; only ShowResetCareerModeScreen turns
        // them back on.
        NoButton.interactable = false;
        YesButton.interactable = false;

        CareerModeManager.Instance.ResetCareerModeData();
    }
    #endregion
}
