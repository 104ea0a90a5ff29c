/*
 * Shows one single-player result row: background, driver name, finish position and best lap. A
 * best lap of zero or below shows "DNF" in place of a time.
 */
using FSG.Util.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class SinglePlayerResultElement : MonoBehaviour
{
    #region Serialized fields
    public Image BgImage;
    public Text DriverNameText;
    public Text BestLapTimeText;
    public Text FinishPositionText;
    #endregion
    
    #region Unity methods
    private void Awake()
    {
        this.CheckReferenceSet(BgImage);
        this.CheckReferenceSet(DriverNameText);
        this.CheckReferenceSet(BestLapTimeText);
        this.CheckReferenceSet(FinishPositionText);
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Activates the row on every call; the results coroutine relies on this, since it turns all
    /// rows off before filling them.
    /// </summary>
    public void SetValues(Sprite sprite, int finishPosition, string driverName, float bestLapTime)
    {
        BgImage.sprite = sprite;
        DriverNameText.text = driverName;
        FinishPositionText.text = finishPosition.ToString();
        BestLapTimeText.text = (bestLapTime <= 0) ? "DNF" : RaceHelpers.FormatTime(bestLapTime);      
        gameObject.SetActive(true);
    }
    #endregion
}
