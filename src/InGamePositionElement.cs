/*
 * Shows one row of an in-game standings list. SetValues fills in the position number and driver
 * name, styles the row differently for the local player, tags multiplayer drivers who have left,
 * and then activates the row.
 */
using UnityEngine;
using UnityEngine.UI;

using FSG.Util.Helpers;
using UnityEngine.Assertions;


public class InGamePositionElement : MonoBehaviour
{
    //Private Members
    private Image _bgImage;
    private Outline _nameOutline;

    //Public Members
    public Text DriverNameText;
    public Text FinishPositionText;

    public Sprite PlayerPositionElementSprite;
    public Sprite SecondPositionElementSprite;

    public Color AINameTextColor = Color.white;
    public Color PlayerNameTextColor = Color.black;

    //Lifecycle Methods
    void Awake()
    {
        this.CheckComponentExists(ref _bgImage);
        this.CheckReferenceSet(DriverNameText);
        this.CheckReferenceSet(FinishPositionText);

        this.CheckReferenceSet(PlayerPositionElementSprite);
        this.CheckReferenceSet(SecondPositionElementSprite);
    }

    //Methods
    public void SetValues(int numberValue, string driverName )
    {
        // A driver is tagged as left only in multiplayer, for a name other than EMPTY_DRIVER_NAME
        // that matches no Photon player's NickName. For example, an absent "Racer2" shows as
        // "Racer2 - DC".
        bool isMP = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.LastRaceMode == GameConstants.RaceType.MultiPlayer;
        bool driverLeft = isMP && driverName != InGameScreenUI.EMPTY_DRIVER_NAME;
        if (driverLeft)
        {
            foreach (PhotonPlayer p in PhotonNetwork.playerList)
            {
                if (p.NickName == driverName)
                {
                    driverLeft = false;
                }
            }
        }

        // Get the outline dependent of the player
        _nameOutline = DriverNameText.GetComponent<Outline>();

        // Check if the driver is the Player or AI
        bool driverIsPlayer = string.Equals(driverName, FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PlayerName);

        _bgImage.sprite = driverIsPlayer ? PlayerPositionElementSprite : SecondPositionElementSprite;
        DriverNameText.text = driverLeft ? string.Format("{0}{1}", driverName, " - DC") : driverName;
        DriverNameText.color = driverIsPlayer ? PlayerNameTextColor : AINameTextColor;
        // The outline is switched on for other drivers' names and off for the player's.
        _nameOutline.enabled = !driverIsPlayer; 
        FinishPositionText.text = numberValue.ToString();
        // The row becomes visible only once all of its values are filled in.
        gameObject.SetActive(true);
    }
}
