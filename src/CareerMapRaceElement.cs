/*
 * Drives a career track pin: PlayAnimation sets the Animator's "Play" bool, and an animation event
 * calling PlaySoundEventCallback clears it and plays the pin sound, so each request plays once.
 */
using FSG.Util.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class CareerMapRaceElement : MonoBehaviour
{
    private Animator _animator;
    private int _playAnimationHash;

    public Image GlowImage;
    public Image TrackerUnlockedImage;
    public GameConstants.Tracks CareerTrack;

    private void Awake()
    {
        MonobehaviourHelpers.CheckReferenceSet(this, GlowImage);
        _animator = GetComponent<Animator>();
        MonobehaviourHelpers.CheckReferenceSet(this, TrackerUnlockedImage);
        // The parameter name is hashed once here and reused for both SetBool calls.
        _playAnimationHash = Animator.StringToHash("Play");
    }

    // animation event
    public void PlaySoundEventCallback()
    {
        _animator.SetBool(_playAnimationHash, false);
        FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.yellowPin);
    }

    public void PlayAnimation()
    {
        _animator.SetBool(_playAnimationHash, true);
    }
}
