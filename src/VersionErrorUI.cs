/*
 * Screen whose download button hands a fixed market link to Application.OpenURL; showing it
 * enables the background button and plays the error sound.
 */
using UnityEngine;
using UnityEngine.UI;
using FSG.Util.Helpers;

public class VersionErrorUI : UIScreen {

    public Button DownloadButton;

    private void Awake()
    {
        MonobehaviourHelpers.CheckReferenceSet(this, DownloadButton);
        // Added once in Awake and never removed, so it lasts for the object's lifetime.
        DownloadButton.onClick.AddListener(OnDownloadClicked);
    }

    public void Show(bool state)
    {
        if (IsShowing == state) return;

        IsShowing = state;
        MainBackgroundButton.gameObject.SetActive(state);

        if (state)
        {
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.error);
        }
    }

    private void OnDownloadClicked()
    {
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
        Application.OpenURL("market://details?id=com.example.racegame");
    }
}
