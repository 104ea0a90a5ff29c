/*
 * Renders one multiplayer result row. SetValues treats the row as the local player's when the name
 * equals the stored player name, and picks that colour set from the EndOfGameUI instance.
 * SetElementValues then writes the background, time, position, fade and status icon and activates
 * the row. The status icon is looked up by name in Photon's current player list, so each refresh
 * reflects who is still in the room and their "WTR" property.
 */
using FSG.Util.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class MultiPlayerResultElement : MonoBehaviour
{
    /// <summary>
    /// InRace rows are faded to half alpha and show no icon; DidNotFinish rows show "DNF" in place
    /// of a position; FinishedButLeft rows show like finished rows and get the disconnected icon
    /// once their name is gone from the player list.
    /// </summary>
    public enum CurrentPlayerStatus
    {
        InRace,
        Finished,
        DidNotFinish,
        FinishedButLeft
    }
    #region Unserialized properties
    /// <summary>
    /// Set on every SetElementValues call; RefreshStateIcon builds the label from it.
    /// </summary>
    public string DriverName { get; private set; }
    #endregion
    
    #region Serialized fields
    public Image BgImage;
    public Image StatusIcon;
    public Text DriverNameText;
    public Text BestLapTimeText;
    public Text FinishPositionText;
    public Outline DriverNameTextOutline;
    public CanvasGroup CanvasGroupInstance;
    public Sprite IdleIcon;
    public Sprite RestartingIcon;
    public Sprite DisconnectedIcon;
    #endregion
    
    #region Unity methods
    private void Awake()
    {
        this.CheckReferenceSet(BgImage);
        this.CheckReferenceSet(StatusIcon);
        this.CheckReferenceSet(DriverNameText);
        this.CheckReferenceSet(BestLapTimeText);
        this.CheckReferenceSet(FinishPositionText);
        this.CheckReferenceSet(CanvasGroupInstance);
        this.CheckReferenceSet(DriverNameTextOutline);
    }
    #endregion

    #region Public methods
    public void SetValues(int currentPosition, string playerName, MPEndOfRacePlayerStatus currentPlayerStatus)
    {
        bool isPlayerItself = playerName == FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.PlayerName;
        Color nameColor = isPlayerItself ? FSGSingleton<UIManager>.Instance.EndOfGameUIInstance.MPPlayerNameColor : FSGSingleton<UIManager>.Instance.EndOfGameUIInstance.MPDefaultNameColor;
        Sprite bgSprite = isPlayerItself ? FSGSingleton<UIManager>.Instance.EndOfGameUIInstance.MPPlayerRaceResultBg : FSGSingleton<UIManager>.Instance.EndOfGameUIInstance.MPDefaultRaceResultBg;
        Color outlineColor = isPlayerItself ? FSGSingleton<UIManager>.Instance.EndOfGameUIInstance.MPPlayerNameOutlineColor : FSGSingleton<UIManager>.Instance.EndOfGameUIInstance.MPDefaultNameOutlineColor;

        SetElementValues(currentPosition, bgSprite, nameColor, outlineColor, playerName, currentPlayerStatus);
    }
    #endregion

    #region Private methods
    private void SetElementValues(int position, Sprite sprite, Color driverNameColor, Color driverOutlineColor, string driverName, MPEndOfRacePlayerStatus currentPlayerStatus)
    {
        BgImage.sprite = sprite;
        DriverName = driverName;
        DriverNameText.color = driverNameColor;

        // A time of zero or below shows " - ", so a player with no recorded lap does not show a
        // zero time.
        if (currentPlayerStatus.FastestLapTime > 0f)
        {
            BestLapTimeText.text = RaceHelpers.FormatTime(currentPlayerStatus.FastestLapTime);
        }
        else
        {
            BestLapTimeText.text = " - ";
        }

        CanvasGroupInstance.alpha = (currentPlayerStatus.CurrentPlayerStatus == CurrentPlayerStatus.InRace) ? 0.5f : 1f;
        if (currentPlayerStatus.CurrentPlayerStatus == CurrentPlayerStatus.DidNotFinish)
        {
            FinishPositionText.text = "DNF";
        }
        else
        {
            FinishPositionText.text = position.ToString();
        }

        DriverNameTextOutline.effectColor = driverOutlineColor;

        RefreshStateIcon(currentPlayerStatus.CurrentPlayerStatus);

        gameObject.SetActive(true);
    }

    /// <summary>
    /// InRace rows show the name, " in race" and the text from GetEllipse, with the icon off. Other
    /// rows show the plain name and search the player list for it.
    /// </summary>
    private void RefreshStateIcon(CurrentPlayerStatus currentPlayerStatus)
    {
        if (currentPlayerStatus == CurrentPlayerStatus.InRace)
        {
            DriverNameText.text = string.Format("{0} in race{1}", DriverName, FSGSingleton<ApplicationManager>.Instance.GetEllipse());
            StatusIcon.enabled = false;
        }
        else
        {
            DriverNameText.text = DriverName;
            foreach (var player in PhotonNetwork.playerList)
            {
                if (player.NickName == DriverNameText.text)
                {
                    // "WTR" must hold a boxed bool; true shows the restarting icon, and false or
                    // missing shows the idle icon.
                    if (player.AllProperties.ContainsKey("WTR") && (bool)player.AllProperties["WTR"])
                    {
                        StatusIcon.sprite = RestartingIcon;
                        StatusIcon.enabled = true;
                    }
                    else
                    {
                        StatusIcon.sprite = IdleIcon;
                        StatusIcon.enabled = true;
                    }

                    return;
                }
            }

            // Reached only when no player in the room has this name.
            StatusIcon.sprite = DisconnectedIcon;
            StatusIcon.enabled = true;
        }
    }
    #endregion
}
