/*
 * Shows the multiplayer please-wait screen and, while enabled, listens for the lobby-joined event.
 * When the lobby is joined, it moves on to the lobby screen if the scrollable menu is on the
 * create-race entry, unless a generic warning screen is current.
 */
using FSGUtil;
using FSG.Util.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class MultiPlayerPleaseWaitUI : UIScreen
{
    #region Constants
    #endregion

    #region Member Variables
    #endregion

    #region Unity methods

    private void OnEnable()
    {
        PhotonManager.OnJoinedLobbyEvent += OnPlayerJoinedLobby;
    }

    private void OnDisable()
    {
        PhotonManager.OnJoinedLobbyEvent -= OnPlayerJoinedLobby;
    }
    #endregion

    #region Public methods

    public void Show(bool state)
    {
        if (state == IsShowing)
            return;

        IsShowing = state;

        MainBackgroundButton.gameObject.SetActive(state);
    }
    #endregion

    #region Private methods

    void OnPlayerJoinedLobby()
    {
        // A warning screen on top is left in place.
        if (FSGSingleton<UIManager>.Instance.CurrentUIScreen == UIManager.UIScreen.GenericWarning)
            return;
        
        if (FSGSingleton<UIManager>.Instance.ScrollableMainMenuInstance.CurrentScrollableMenu == GameConstants.ScrollableMenu.MultiPlayerCreateRace)
        {
            FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.MultiPlayerLobby);
        }
    }

    #endregion
}
