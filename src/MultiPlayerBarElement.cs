/*
 * Acts as one tab of the multiplayer bottom bar: it registers itself with the UI manager under its
 * Action, opens that action's screen when switched on, and sets whether it can be used from the
 * Photon lobby state, rechecked on start and after each lobby or room join event.
 */
using UnityEngine;
using UnityEngine.UI;
using FSG.Util.Helpers;

public class MultiPlayerBarElement : BarElementBase
{
    public enum MultiPlayerBarAction
    {
        ShowLobby,
        ShowCreate,
        ShowFilters
    }

    public MultiPlayerBarAction Action;

    public Image GlowImageBackground;

    protected override void Start()
    {        
        base.Start();
        // Handlers are added in Start and removed in OnDestroy.
        PhotonManager.OnJoinedRoomEvent += OnPlayerJoinedRoom;
        PhotonManager.OnJoinedLobbyEvent += OnPlayerJoinedLobby;
        // The lobby may already have been joined before the handlers were added, so the state is
        // checked once here as well.
        RefreshState();
    }

    private void OnDestroy()
    {
        // The events are reached through the class, so unsubscribing keeps a destroyed element
        // from still being called.
        PhotonManager.OnJoinedRoomEvent -= OnPlayerJoinedRoom;
        PhotonManager.OnJoinedLobbyEvent -= OnPlayerJoinedLobby;
    }

    protected override void SetDefaultState()
    {
        base.SetDefaultState();
        FSGSingleton<UIManager>.Instance.MultiPlayerBottomBarUIInstance.BarElements.Add(Action, this);
    }

    protected override void HandleOnState()
    {
        base.HandleOnState();
        // show hide UI screens
        switch (Action)
        {
            case MultiPlayerBarAction.ShowLobby:
                FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.MultiPlayerLobby);
                break;

            case MultiPlayerBarAction.ShowCreate:
                FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.MultiPlayerCreateRace);
                break;

            case MultiPlayerBarAction.ShowFilters:
                FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.MultiPlayerFilter);
                break;
        }

        // set the glow position to the current selected 
        GlowImageBackground.transform.position = ToggleButton.transform.position;
    }

    public void RefreshState()
    {
        // create and filters only inside the lobby
        switch (Action)
        {
            case MultiPlayerBarAction.ShowLobby:
                ToggleButton.interactable = true;
                break;

            case MultiPlayerBarAction.ShowCreate:
                // Create and filter stay unusable until the client is inside a lobby.
                ToggleButton.interactable = PhotonNetwork.insideLobby;
                break;

            case MultiPlayerBarAction.ShowFilters:
                ToggleButton.interactable = PhotonNetwork.insideLobby;
                break;
        }

        // A tab made non-interactable shows the not-interactable font size and colour whether or
        // not it is on.
        UpdateVisualsOnToggle();
    }

    private void OnPlayerJoinedRoom(FSGRaceRoom room)
    {
        RefreshState();
    }

    private void OnPlayerJoinedLobby()
    {
        RefreshState();
    }
}
