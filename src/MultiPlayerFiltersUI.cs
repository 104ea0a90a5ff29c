/*
 * Builds and shows the race filter list of the multiplayer screens. The first Show(true) gathers
 * the filter rows already under the scroll view, adds one track row per configured track and
 * initialises every row; later calls only toggle the background button and set the shared title
 * sprite.
 */
using System.Collections.Generic;
using FSGUtil;
using FSG.Util.Helpers;
using UnityEngine;

public class MultiPlayerFiltersUI : UIScreen
{
    #region Constants
    #endregion

    #region Member Variables

    /// <summary>
    /// Set at the end of InitAllFilters, so rows are built once however often the screen is shown
    /// again.
    /// </summary>
    bool _isInit;
    public GameObject ScrollViewParent;
    public GameConstants.Tracks[] TracksToFilter;
    public FilterTrackElementHandler TrackElementPrefab;
    List<FilterElementHandler> _filterElements = new List<FilterElementHandler>();
    #endregion

    #region Unity methods

    // Use this for initialization
    void Awake()
    {
        MonobehaviourHelpers.CheckReferenceSet(this, TrackElementPrefab);
        MonobehaviourHelpers.CheckReferenceSet(this, ScrollViewParent);
    }

    #endregion

    #region Public methods

    public void Show(bool state)
    {
        if (state == IsShowing)
            return;

        IsShowing = state;
        if(IsShowing && !_isInit)
        {
            InitAllFilters();
        }

        MainBackgroundButton.gameObject.SetActive(state);

        if (state)
        {
            FSGSingleton<UIManager>.Instance.MultiplayerUIInstance.TopTitleImage.sprite = FSGSingleton<UIManager>.Instance.MultiplayerUIInstance.TitleRaceFiltersSprite;
        }
    }
    #endregion

    #region Private methods

    void InitAllFilters()
    {
        // Existing children, inactive ones included, are collected before the track rows are
        // instantiated, so the new rows are not picked up twice by this search.
        _filterElements.AddRange(ScrollViewParent.GetComponentsInChildren<FilterElementHandler>(true));

        for (int i = 0; i < TracksToFilter.Length; i++)
        {
            FilterTrackElementHandler handler = Instantiate(TrackElementPrefab, ScrollViewParent.transform);
            handler.Track = TracksToFilter[i];
            _filterElements.Add(handler);
        }

        foreach (FilterElementHandler filterElement in _filterElements)
        {
            // Runs after every Track has been assigned, so each track row has its track during
            // Init.
            filterElement.Init();
        }

        _isInit = true;
    }
    #endregion
}
