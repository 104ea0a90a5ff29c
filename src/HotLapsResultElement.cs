/*
 * Holds the lap-number and lap-time texts of one hot laps result row, which EndOfGameUI fills and
 * reveals.
 */
using FSG.Util.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class HotLapsResultElement : MonoBehaviour
{
    #region Serialized fields
    public Text LapIndexText;
    public Text LapTimeText;
    #endregion
    
    #region Unity methods
    private void Awake()
    {
        this.CheckReferenceSet(LapIndexText);
        this.CheckReferenceSet(LapTimeText);
    }
    #endregion
}
