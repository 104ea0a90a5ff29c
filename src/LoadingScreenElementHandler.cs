/*
 * Shows one multiplayer player's loading progress as a row with a name and three status images.
 * Awake hides the row and Setup binds it to a PhotonPlayer, tints it for the local player and
 * shows it. After that, each Refresh call finds that player in PhotonNetwork.playerList, reads the
 * "LR" custom property into State, and picks the sprites for that stage. If the player is no
 * longer in the list, only State is changed.
 */
using FSG.Util.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreenElementHandler : MonoBehaviour
{
    /// <summary>
    /// Counts Refresh calls made in the Loading and Disconnected states. Its parity makes the
    /// images alternate: a count of 1 gives red, 2 gives black, 3 gives red.
    /// </summary>
    private int _refreshCount;
    /// <summary>
    /// Set by Setup. Refresh matches it against the room's player list with ==, so Setup must run
    /// first.
    /// </summary>
    private PhotonPlayer _photonPlayer;

    public Text NameText;
    public Image StatusImage1, StatusImage2, StatusImage3;
    public Image PlayerBgImage;
    public Color PlayerNameTextColor;

    public CanvasGroup CanvasGroupInstance;

    public Sprite LoadingSpriteRed;
    public Sprite LoadingSpriteBlack;
    public Sprite LoadingSpriteGreen;
    public Sprite LoadingSpriteOrange;
    public Sprite OwnPlayerNameBgSprite;
    public Sprite DefaultPlayerNameBgSprite;

    /// <summary>
    /// Holds the last stage read from "LR". It is left as it was when that property is missing.
    /// </summary>
    public LoadingScreenUI.MultiplayerLoadingState State;
    
    #region Monobehavior Methods

    private void Awake()
    {
        MonobehaviourHelpers.CheckReferenceSet(this, NameText);
        MonobehaviourHelpers.CheckReferenceSet(this, StatusImage1);
        MonobehaviourHelpers.CheckReferenceSet(this, StatusImage2);
        MonobehaviourHelpers.CheckReferenceSet(this, StatusImage3);
        MonobehaviourHelpers.CheckReferenceSet(this, CanvasGroupInstance);

        MonobehaviourHelpers.CheckReferenceSet(this, LoadingSpriteRed);
        MonobehaviourHelpers.CheckReferenceSet(this, LoadingSpriteBlack);
        MonobehaviourHelpers.CheckReferenceSet(this, LoadingSpriteGreen);
        MonobehaviourHelpers.CheckReferenceSet(this, LoadingSpriteOrange);

        // Initialize disabled - just in case
        CanvasGroupInstance.alpha = 0;
    }

    #endregion

    #region Public Methods

    public void Setup(PhotonPlayer photonPlayer)
    {
        _photonPlayer = photonPlayer;

        // For the local player, the name text uses PlayerNameTextColor with a white outline. For
        // others the two colours are swapped.
        bool isSelf = PhotonNetwork.player == photonPlayer;

        NameText.color = isSelf ? PlayerNameTextColor : Color.white;
        PlayerBgImage.sprite = isSelf ? OwnPlayerNameBgSprite : DefaultPlayerNameBgSprite;
        NameText.GetComponent<Outline>().effectColor = isSelf ? Color.white : PlayerNameTextColor;
        // Reveals the row that Awake hid with alpha 0.
        CanvasGroupInstance.alpha = 1;
    }

    public void Refresh()
    {
        bool found = false;

        foreach (PhotonPlayer pp in PhotonNetwork.playerList)
        {
            if (pp == _photonPlayer)
            {
                NameText.text = pp.NickName;

                // Sanity Check
                if (pp.AllProperties.ContainsKey("LR"))
                    State = (LoadingScreenUI.MultiplayerLoadingState)pp.AllProperties["LR"];

                // The images show the stage: Loading blinks the first image, Loaded holds it red,
                // Activated adds orange on the second image, and Spawned shows only the third
                // image, in green.
                switch (State)
                {
                    case LoadingScreenUI.MultiplayerLoadingState.Loading:

                        _refreshCount++;

                        StatusImage1.sprite = (_refreshCount % 2 == 0) ? LoadingSpriteBlack : LoadingSpriteRed;
                        StatusImage2.sprite = LoadingSpriteBlack;
                        StatusImage3.sprite = LoadingSpriteBlack;

                        break;


                    case LoadingScreenUI.MultiplayerLoadingState.Loaded:

                        StatusImage1.sprite = LoadingSpriteRed;
                        StatusImage2.sprite = LoadingSpriteBlack;
                        StatusImage3.sprite = LoadingSpriteBlack;
                        break;


                    case LoadingScreenUI.MultiplayerLoadingState.Activated:

                        StatusImage1.sprite = LoadingSpriteRed;
                        StatusImage2.sprite = LoadingSpriteOrange;
                        StatusImage3.sprite = LoadingSpriteBlack;
                        break;


                    case LoadingScreenUI.MultiplayerLoadingState.Spawned:
                        StatusImage1.sprite = LoadingSpriteBlack;
                        StatusImage2.sprite = LoadingSpriteBlack;
                        StatusImage3.sprite = LoadingSpriteGreen;
                        break;

                    case LoadingScreenUI.MultiplayerLoadingState.Disconnected:

                        // Disconnected blinks all three images together and appends " - DC" to the
                        // nickname.
                        _refreshCount++;
                        
                        // Mark player name as being disconnected
                        NameText.text = _photonPlayer.NickName + " - DC";

                        Sprite sprite = _refreshCount % 2 == 0 ? LoadingSpriteBlack : LoadingSpriteRed;

                        StatusImage1.sprite = sprite;
                        StatusImage2.sprite = sprite;
                        StatusImage3.sprite = sprite;

                        break;

                    default:
                        // Any other stage sets only the first image; the second and third keep
                        // their previous sprites.
                        StatusImage1.sprite = LoadingSpriteRed;
                        break;
                }

                found = true;
                // Stops at the first match; without it, found would stay false.
                break;
            }
        }

        // P2 Dropped out of Photon Room
        if (found == false)
        {
            // Mark him as disconnected
            State = LoadingScreenUI.MultiplayerLoadingState.Disconnected;
        }
    }
    #endregion

}
