/*
 * Makes one button open the leaderboard for a track. SetUp stores the track, hooks the click and
 * loads the track's transparent icon; a click then shows that leaderboard and plays a click sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using FSG.Util.Helpers;

[RequireComponent(typeof(Button))]
public class LeaderboardTrackSelectionButton : MonoBehaviour
{
    public Image ImageLocation;

    private GameConstants.Tracks _track;
    private Button _buttonComponent;

    public void SetUp(GameConstants.Tracks track)
    {
        // No click listener exists until SetUp runs, so clicks before then do nothing.
        this.CheckComponentExists(ref _buttonComponent);
        this.CheckReferenceSet(ImageLocation);

        _track = track;
        _buttonComponent.onClick.AddListener(OnButtonClicked);
        ImageLocation.sprite = FSGSingleton<UIManager>.Instance.GetSpriteForTrack(track, UIManager.TrackIconType.Transparent);
    }

    private void OnButtonClicked()
    {
        FSGSingleton<UIManager>.Instance.LeaderboardsUInstance.ShowLeaderboard(_track);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.click);
    }
}
