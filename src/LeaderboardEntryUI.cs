/*
 * Fills one leaderboard row with a name, a one-based position and a time string. It uses the
 * player sprite when the name equals the local player name. Position keeps the zero-based
 * placement and is -1 until Setup runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using FSG.Util.Helpers;

public class LeaderboardEntryUI : MonoBehaviour
{
    public Text NameText;
    public Text PositionText;
    public Text TimeText;
    public Image BackgroundImage;
    public Sprite PlayerBackground;
    public Sprite OthersBackground;

    private bool _isAvailable;
    public bool IsAvailable
    {
        get
        {
            return _isAvailable;
        }
        set
        {
            _isAvailable = value;
            // Availability is the inverse of visibility: true hides the row and false shows it.
            gameObject.SetActive(!value);
        }
    }

    private int _position = -1;
    public int Position
    {
        get
        {
            return _position;
        }
    }

    private void Awake()
    {
        this.CheckReferenceSet(NameText);
        this.CheckReferenceSet(PositionText);
        this.CheckReferenceSet(TimeText);
        this.CheckReferenceSet(BackgroundImage);
        this.CheckReferenceSet(PlayerBackground);
        this.CheckReferenceSet(OthersBackground);
    }

    public void Setup(int placement, string playerName, string time)
    {
        _position = placement;
        NameText.text = playerName;
        PositionText.text = (placement + 1).ToString();
        TimeText.text = time;
        // Matching is by name only, so any row whose name equals the local player's gets the
        // player background.
        BackgroundImage.sprite = playerName == FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PlayerName
            ? PlayerBackground : OthersBackground;
    }
}
