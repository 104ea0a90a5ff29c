/*
 * Screen for the multiplayer bottom bar. It shows and hides its background button and selects a
 * bar element by its action.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiPlayerBottomBarUI : UIScreen
{
    public Dictionary<MultiPlayerBarElement.MultiPlayerBarAction, MultiPlayerBarElement> BarElements = 
        new Dictionary<MultiPlayerBarElement.MultiPlayerBarAction, MultiPlayerBarElement>();

    public MultiPlayerBarElement.MultiPlayerBarAction CurrentState
    {
        set
        {
            // The action must already be a key in BarElements, or the indexer throws
            // KeyNotFoundException.
            BarElements[value].ToggleButton.isOn = true;
        }
    }

    #region Public Methods

    public void Show(bool state)
    {
        if (IsShowing == state) return;
        IsShowing = state;

        MainBackgroundButton.gameObject.SetActive(state);
    }

    #endregion
}
