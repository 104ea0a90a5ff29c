/*
 * Holds the title image and the title sprites that the lobby and filter screens put into it, and
 * takes part in keyboard input handling. Start moves it under the scrollable main menu's
 * background button. Showing it scales it for iPhone X, and hiding it drops focus.
 */
using FSGUtil;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MultiplayerUI : UIScreen, InputManager.IInputHandler
{
    #region Constants

    #endregion

    #region Member Variables


    bool _isOnFocus;

    public Image TopTitleImage;
    public Sprite TitleLobbySprite;
    public Sprite TitleCreateRaceSprite;
    public Sprite TitleRaceFiltersSprite;

    Button _currentlySelectedObject;
    Button CurrentlySelectedObject
    {
        get
        {
            return _currentlySelectedObject;
        }
        set
        {
            _currentlySelectedObject = value;
            // The button is only visibly selected when keyboard controls are on; otherwise the
            // value is just stored.
            if (FSGSingleton<InputManager>.Instance.KeyboardControls)
            {
                FSG.Log.FSGDebug.Log("KeyBoard Controls are On so we show select");
                _currentlySelectedObject.Select();
            }
        }
    }

    #endregion

    #region Unity methods

    // Use this for initialization
    void Start()
    {
        transform.SetParent(FSGSingleton<UIManager>.Instance.ScrollableMainMenuInstance.MainBackgroundButton.transform);
    }

    #endregion

    #region Public methods

    public void Show(bool state)
    {
        if (IsShowing == state)
            return;

        IsShowing = state;

        if (IsShowing)
            GameConstants.ScaleTransfromIfIphoneX(gameObject);
        else
        {
            SetFocus(false);
        }
    }

    public void SetFocus(bool state)
    {
        if (state)
        {
            // Gaining focus makes this screen InputManager's current input handler. Losing focus
            // only clears the EventSystem selection and leaves the handler as it is.
            FSGSingleton<InputManager>.Instance.CurrentActiveInputHandler = this;
        }
        else
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    public void OnInputCommand(InputManager.Command command)
    {

        if (!FSGSingleton<InputManager>.Instance.KeyboardControls)
            return;

    }

    public GameObject GetSelectedGameObject()
    {
        // Returns null while no button has been selected.
        return CurrentlySelectedObject == null ? null : CurrentlySelectedObject.gameObject;
    }
    #endregion
}
