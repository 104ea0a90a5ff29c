/*
 * Slides six layered background images horizontally in step with the scroll position of the
 * scrollable main menu. Update waits until that menu exists, captures each layer's starting local
 * position once, and then offsets every layer from its start by its own travel distance times the
 * scroll percentage. Because each offset is computed from the captured start rather than the
 * current position, movement never accumulates. Show only toggles the background button and the
 * showing flag.
 */
using UnityEngine;

public class ParallaxUI : UIScreen
{
    #region Editor Variables
    [Header("Rect Transforms to Move")]
    [Tooltip("Parallax 1 is the foreground image")]
    public RectTransform Parallax1;
    public RectTransform Parallax2;
    public RectTransform Parallax3;
    public RectTransform Parallax4;
    public RectTransform Parallax5;
    public RectTransform Parallax6;

    /// <summary>
    /// Each distance is the x offset in local units at a scroll percentage of 1. Layers move
    /// opposite to the scroll, so a larger value makes a layer travel farther.
    /// </summary>
    [Header("Move distances")]
    [Tooltip("Parallax 1 is the foreground image - so it should move more than an object further back")]
    public float Parallax1XDistanceToTravel = 650f;
    public float Parallax2XDistanceToTravel = 1500f;
    public float Parallax3XDistanceToTravel = 650f;
    public float Parallax4XDistanceToTravel = 1500f;
    public float Parallax5XDistanceToTravel = 650f;
    public float Parallax6XDistanceToTravel = 1500f;
    #endregion

    #region Private variables
    /// <summary>
    /// Set once the starting positions have been captured; they are never captured again.
    /// </summary>
    private bool _isInit;

    private Vector2 _parallax1Pos;
    private Vector2 _parallax2Pos;
    private Vector2 _parallax3Pos;
    private Vector2 _parallax4Pos;
    private Vector2 _parallax5Pos;
    private Vector2 _parallax6Pos;

    /// <summary>
    /// Starts at 0, so a scroll of 0 on the first frames returns early and leaves the layers at
    /// their captured positions.
    /// </summary>
    private float _previousScrollValue;
    #endregion

    #region MonoBehaviour Callbacks

    private void Update()
    {
        // this panel is active before the UI is initialized.
        if (FSGSingleton<UIManager>.Instance.ScrollableMainMenuInstance == null)
        {
            return;
        }

        if (!_isInit)
        {
            _parallax1Pos = Parallax1.localPosition;
            _parallax2Pos = Parallax2.localPosition;
            _parallax3Pos = Parallax3.localPosition;
            _parallax4Pos = Parallax4.localPosition;
            _parallax5Pos = Parallax5.localPosition;
            _parallax6Pos = Parallax6.localPosition;

            _isInit = true;
        }

        float scrollPercentage = FSGSingleton<UIManager>.Instance.ScrollableMainMenuInstance.ScrollPercentage;

        // Skips repositioning when the scroll value has not changed since the last applied one.
        if (Mathf.Approximately(scrollPercentage, _previousScrollValue))
        {
            return;
        }

        _previousScrollValue = scrollPercentage;
        // Example: at a scroll of 0.5, Parallax2 moves 1500 × -0.5 = -750 units from its start and
        // Parallax1 moves -325 units; the y position is kept.
        Parallax1.localPosition = new Vector2(_parallax1Pos.x + (Parallax1XDistanceToTravel * -scrollPercentage), _parallax1Pos.y);
        Parallax2.localPosition = new Vector2(_parallax2Pos.x + (Parallax2XDistanceToTravel * -scrollPercentage), _parallax2Pos.y);
        Parallax3.localPosition = new Vector2(_parallax3Pos.x + (Parallax3XDistanceToTravel * -scrollPercentage), _parallax3Pos.y);
        Parallax4.localPosition = new Vector2(_parallax4Pos.x + (Parallax4XDistanceToTravel * -scrollPercentage), _parallax4Pos.y);
        Parallax5.localPosition = new Vector2(_parallax5Pos.x + (Parallax5XDistanceToTravel * -scrollPercentage), _parallax5Pos.y);
        Parallax6.localPosition = new Vector2(_parallax6Pos.x + (Parallax6XDistanceToTravel * -scrollPercentage), _parallax6Pos.y);
    }
    #endregion

    #region Public Methods
    public void Show(bool state)
    {
        if (IsShowing == state)
        {
            return;
        }

        IsShowing = state;

        MainBackgroundButton.gameObject.SetActive(state);
    }
    #endregion
}
