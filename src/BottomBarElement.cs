using UnityEngine;
using UnityEngine.UI;
using FSG.Util.Helpers;

/// <summary>
/// Tab that selects one scrollable main menu page when turned on.
/// </summary>
public class BottomBarElement : BarElementBase
{
    public GameConstants.ScrollableMenu ScrollableMenuInstance;

    protected override void SetDefaultState()
    {
        // Registers under ScrollableMenuInstance; two tabs with the same value would collide in
        // the shared lookup.
        base.SetDefaultState();
        // hook it up to show the ui when the user selects it
        FSGSingleton<UIManager>.Instance.ScrollableMainMenuInstance.BottomBarElements.Add(ScrollableMenuInstance, this);
    }

    protected override void HandleOnState()
    {
        base.HandleOnState();
        FSGSingleton<UIManager>.Instance.ScrollableMainMenuInstance.SetScrollableMenu(ScrollableMenuInstance, true);
    }
}
