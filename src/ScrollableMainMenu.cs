/*
 * Turns drags on its RectTransform into a horizontally paged menu. Each
 * GameConstants.ScrollableMenu value is a page 800 units wide, placed at x = -index * 800. OnDrag
 * moves the strip directly, while OnDrop and the scroll buttons pick a page through
 * SetScrollableMenu, which records start and target positions, tells UIManager which screen to
 * show and syncs the bottom-bar toggles. Update then interpolates from that start to the target
 * over a time scaled by the pages travelled. OnPointerExit and OnEndDrag block drag movement until
 * the next OnBeginDrag and send the strip back to the current page.
 */
using FSG.Log;
using FSG.Util.Helpers;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollableMainMenu : UIScreen, IDragHandler, IDropHandler, IPointerExitHandler, IBeginDragHandler, IEndDragHandler
{
    #region Member Variable Declarations
    /// <summary>
    /// Absolute horizontal distance dragged since OnBeginDrag; the strip moves only once this
    /// reaches MIN_DRAG_DELTA_BEFORE_START_DRAG.
    /// </summary>
    private float _totalCurrentDrag = 0.0f;
    /// <summary>
    /// Set when the pointer leaves or the drag ends, and cleared by OnBeginDrag; while it is set,
    /// OnDrag ignores input.
    /// </summary>
    private bool _isPointerOffScreen = false;
    private Vector2 _currentMenuPosition;
    private bool _shouldAnimateToTarget;
    private Vector2 _closestMenuPosition;
    private float _totalTimeToAnimateMenu;
    private float _elapsedTimeAnimatingMenu = 0.0f;
    private RectTransform _dragObjectInternal;
    private GameConstants.ScrollableMenu _currentScrollableMenu;
    private int _lastDragDeltaIndex;
    /// <summary>
    /// Ring buffer of the three most recent horizontal deltas, written at _lastDragDeltaIndex;
    /// OnDrop averages its non-zero entries to detect a flick and then nulls it.
    /// </summary>
    private float[] _lastDragDeltasArray;
    private const int COUNT_OF_DRAGS_TO_AVERAGE = 3;
    private const int AVERAGE_DRAG_DELTA_THRESHOLD = 30;
    private const float MIN_DRAG_DELTA_BEFORE_START_DRAG = 20.0f;
    private const int SCREEN_PIXEL_WIDTH = 800; //Value needs to be hard coded since anything dynamic will break when animating
    private const float BASE_TIME_TO_ANIMATE_MENU = 0.2f; 

    public Dictionary<GameConstants.ScrollableMenu, BottomBarElement> BottomBarElements;
    #endregion

    #region Properties
    public bool IsDragging { get; private set; }
    public GameConstants.ScrollableMenu CurrentScrollableMenu {
        get {
            return _currentScrollableMenu;
        }
    }

    public float MinXBounds = -2500;
    public float MaxXBounds = 100;

    /// <summary>
    /// Position as a fraction of the whole strip, where the last page is 1; e.g. with four menus, x
    /// = -1200 gives 1200 / 2400 = 0.5.
    /// </summary>
    public float NormalisedMenuPosition { get { return _dragObjectInternal.localPosition.x / (-SCREEN_PIXEL_WIDTH * (Enum.GetNames(typeof(GameConstants.ScrollableMenu)).Length - 1)); } }

    /// <summary>
    /// Divides by a fixed three page widths (2400) whatever the menu count, so x = -1200 gives 0.5.
    /// </summary>
    public float ScrollPercentage { get { return Mathf.Abs(_dragObjectInternal.localPosition.x) / (SCREEN_PIXEL_WIDTH * 3); } }
    #endregion

    #region Unity Methods
    void Awake ()
    {
        _dragObjectInternal = gameObject.GetComponent<RectTransform>();
        _dragObjectInternal.localPosition = Vector2.zero;
        BottomBarElements = new Dictionary<GameConstants.ScrollableMenu, BottomBarElement>();
    }

    void Update ()
    {
        if (_shouldAnimateToTarget) {
            // Start and target already match, so nothing needs to move and the animation ends at
            // once.
            if (_currentMenuPosition == _closestMenuPosition) {
                _shouldAnimateToTarget = false;
                return;
            }

            _elapsedTimeAnimatingMenu += Time.deltaTime;
            // Example: a two-page move lasts 0.4 s, so 0.1 s in gives t = 0.25 and the strip sits
            // a quarter of the way from the fixed start to the target.
            float normalisedValue = Mathf.Clamp01(_elapsedTimeAnimatingMenu / _totalTimeToAnimateMenu);

            _dragObjectInternal.localPosition = Vector2.Lerp(_currentMenuPosition, _closestMenuPosition, normalisedValue);
            // Clamp01 makes the final frame land exactly on 1, which ends the animation and makes
            // the target the new start point.
            if (normalisedValue == 1.0f) {
                _elapsedTimeAnimatingMenu = 0.0f;
                _shouldAnimateToTarget = false;
                _currentMenuPosition = _closestMenuPosition;
            }
        }
    }
    #endregion

    #region IDragHandler, IPointerExitHandler, IBeginDragHandler, IEndDragHandler, IDropHandler Methods
    //Called whenever the pointer is dragged
    public void OnDrag (PointerEventData eventData)
    {
        // Dragging is locked during a snap animation and after the pointer has left, until
        // OnBeginDrag clears the flag.
        if (_shouldAnimateToTarget || _isPointerOffScreen) {
            return;
        }

        _totalCurrentDrag += Mathf.Abs(eventData.delta.x);
        // Dead zone: until 20 units of total movement, deltas neither move the strip nor count
        // toward the flick average.
        if (_totalCurrentDrag < MIN_DRAG_DELTA_BEFORE_START_DRAG) {
            return;
        }

        if(_lastDragDeltasArray == null) {
            _lastDragDeltasArray = new float[COUNT_OF_DRAGS_TO_AVERAGE];
        }
        _lastDragDeltasArray[_lastDragDeltaIndex] = eventData.delta.x;
        _lastDragDeltaIndex++;
        _lastDragDeltaIndex %= COUNT_OF_DRAGS_TO_AVERAGE;
        IsDragging = true;

        _shouldAnimateToTarget = false;
        // Only x follows the pointer; y is forced to 0 and x is held within MinXBounds and
        // MaxXBounds.
        var finalValue = Mathf.Clamp(_dragObjectInternal.localPosition.x + eventData.delta.x, MinXBounds, MaxXBounds);
        _dragObjectInternal.localPosition = new Vector2(finalValue, 0.0f);
    }

    public void OnPointerExit (PointerEventData eventData)
    {
        IsDragging = false;
        _isPointerOffScreen = true;
        // Heads back to the page of _currentScrollableMenu from wherever the strip is now.
        _shouldAnimateToTarget = true;

        _currentMenuPosition = _dragObjectInternal.localPosition;
        _closestMenuPosition = new Vector2((int) _currentScrollableMenu * -SCREEN_PIXEL_WIDTH, 0.0f);
    }

    //Called whenever a pointer has initiated a drag on this draggable element.
    public void OnBeginDrag (PointerEventData eventData)
    {
        _totalCurrentDrag = 0.0f;
        _isPointerOffScreen = false;
    }

    //Called whenever a pointer has ended a drag on this draggable item
    public void OnEndDrag (PointerEventData eventData)
    {
        // Ending a drag is handled like leaving: dragging stops and the strip heads for the page
        // of _currentScrollableMenu, which OnDrop may have changed.
        OnPointerExit(eventData);
    }

    //Called whenever a pointer has been dropped on this Drag and Drop container.
    public void OnDrop (PointerEventData eventData)
    {
        IsDragging = false;

        int countOfValidIndexes = 0;
        float averageLastDelta = 0.0f;
        for (int i = 0; i < COUNT_OF_DRAGS_TO_AVERAGE; i++) {
            // If the drag never passed the dead zone the buffer was never created, so the drop
            // changes nothing.
            if (_lastDragDeltasArray == null) {
                return;
            }
            if (Mathf.Abs(_lastDragDeltasArray[i]) > 0.0f) {
                countOfValidIndexes++;
                averageLastDelta += _lastDragDeltasArray[i];
            }
        }

        _lastDragDeltasArray = null;
        averageLastDelta /= countOfValidIndexes;
        // A flick averaging over 30 units per event moves one page: a positive average (dragging
        // right) goes to the previous menu and a negative one to the next, clamped to the first
        // and last.
        if (Mathf.Abs(averageLastDelta) > AVERAGE_DRAG_DELTA_THRESHOLD) {
            GameConstants.ScrollableMenu tempScrollableMenu = CurrentScrollableMenu;
            if (averageLastDelta > 0.0f) {
                tempScrollableMenu--;
            } else {
                tempScrollableMenu++;
            }

            SetScrollableMenu((GameConstants.ScrollableMenu) Mathf.Clamp((int) tempScrollableMenu, 0, Enum.GetNames(typeof(GameConstants.ScrollableMenu)).Length - 1));
            return;
        }

        // More than half a page (400) to the right of the first page's origin selects HomeScreen.
        if(_dragObjectInternal.localPosition.x > 400.0f) { 
            SetScrollableMenu(GameConstants.ScrollableMenu.HomeScreen);
            return;
        }
        
        //Determine which menu it should snap to
        float currentPosition = Mathf.Abs(_dragObjectInternal.localPosition.x);
        float snappedPosition = MathHelpers.Round((int) currentPosition, SCREEN_PIXEL_WIDTH);
        snappedPosition = Mathf.Clamp(snappedPosition, 0.0f, SCREEN_PIXEL_WIDTH * (Enum.GetNames(typeof(GameConstants.ScrollableMenu)).Length - 1));
        // The snapped distance, clamped to 0..800 * (menuCount - 1) and divided by 800, gives the
        // page index; e.g. a snapped 1600 selects index 2.
        GameConstants.ScrollableMenu targetMenu = (GameConstants.ScrollableMenu) Mathf.RoundToInt(snappedPosition / SCREEN_PIXEL_WIDTH);

        // Staying on the same page only animates back, without asking UIManager to show the screen
        // again.
        if (CurrentScrollableMenu != targetMenu) {
            SetScrollableMenu(targetMenu);
        } else {
            SetScrollableMenu(targetMenu, false);
        }

    }
    #endregion

    #region UIScreen Methods
    public void Show (bool state)
    {
        // If the current state is the same, return.
        if (IsShowing == state) { return; }
        IsShowing = state;

        // Set the bg's gameobject to active in Hierarchy
        MainBackgroundButton.gameObject.SetActive(state);
    }

    public void ScrollRight ()
    {
        SetScrollableMenu(ClampMenu((int) CurrentScrollableMenu + 1));
    }

    public void ScrollLeft ()
    {
        SetScrollableMenu(ClampMenu((int) CurrentScrollableMenu - 1));
    }

    /// <summary>
    /// Only on the SinglePlayer page does this give focus to the HotLaps UI; on other pages it does
    /// nothing.
    /// </summary>
    public void OnInputCommandUp ()
    {
        if (CurrentScrollableMenu == GameConstants.ScrollableMenu.SinglePlayer) {
            FSGSingleton<UIManager>.Instance.HotLapsUIInstance.SetFocus(true);
        }
    }

    public void SetScrollableMenu(GameConstants.ScrollableMenu scrollableMenu, bool updateUIManager = true)
    {
        //At least do animation for one of them, since the animation is already in progress
        int diff = Mathf.Max(1, Mathf.Abs(_currentScrollableMenu - scrollableMenu));
        // Duration is 0.2 s per page crossed, with a minimum of one page; e.g. going from index 0
        // to 3 takes 0.6 s.
        _totalTimeToAnimateMenu = BASE_TIME_TO_ANIMATE_MENU * diff;
        _shouldAnimateToTarget = true;
        _elapsedTimeAnimatingMenu = 0.0f;

        _currentScrollableMenu = scrollableMenu;
        if(updateUIManager) {
            // Converts by name, so every ScrollableMenu name must also exist in
            // UIManager.UIScreen; otherwise Enum.Parse throws ArgumentException.
            UIManager.UIScreen screen = (UIManager.UIScreen) Enum.Parse(typeof(UIManager.UIScreen), _currentScrollableMenu.ToString());
            FSGSingleton<UIManager>.Instance.ShowUI(screen);
        }
        // Starts from the current position, so a page change made mid-drag or mid-animation
        // carries on from where the strip is.
        _currentMenuPosition = _dragObjectInternal.localPosition;
        _closestMenuPosition = new Vector2((int) _currentScrollableMenu * -SCREEN_PIXEL_WIDTH, 0.0f);

        //This is to ensure only one bottom button bar is enabled
        foreach (KeyValuePair<GameConstants.ScrollableMenu, BottomBarElement> element in BottomBarElements) {
            // Every other toggle is switched off; a menu with no entry in BottomBarElements simply
            // has no toggle to set.
            element.Value.ToggleButton.isOn = element.Key == _currentScrollableMenu;
        }
    }
    #endregion

    #region Private Methods

    private GameConstants.ScrollableMenu ClampMenu (int value)
    {
        // Treats the enum values as consecutive page indexes from 0, as do the other casts between
        // int and ScrollableMenu.
        return (GameConstants.ScrollableMenu) Mathf.Clamp(value, 0, Enum.GetValues(typeof(GameConstants.ScrollableMenu)).Length - 1);
    }
    #endregion
}
