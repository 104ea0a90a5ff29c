/*
 * Drives an Animator's IsOpen bool from a Toggle, playing a tab sound when it turns on; both
 * components are fetched on enable and the listener lives only while enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using FSG.Util.Helpers;

[RequireComponent(typeof(Toggle))]
[RequireComponent(typeof(Animator))]
public class AnimationToggleHelper : MonoBehaviour
{
    private Toggle _toggle;
    private Animator _animator;
    /// <summary>
    /// Hashed once per instance so each SetBool call skips the string lookup.
    /// </summary>
    private int IS_OPEN_BOOL_HASH_ID = Animator.StringToHash("IsOpen");

    private void OnEnable()
    {
        MonobehaviourHelpers.CheckComponentExists(this, ref _toggle);
        MonobehaviourHelpers.CheckComponentExists(this, ref _animator);

        // Only the on case is synced here; an off toggle leaves the Animator's bool as it was.
        if (_toggle.isOn)
        {
            _animator.SetBool(IS_OPEN_BOOL_HASH_ID, true);
        }

        // The listener is added on every enable and removed on disable.
        _toggle.onValueChanged.AddListener(OnValueChanged);
    }

    private void OnDisable()
    {
        _toggle.onValueChanged.RemoveListener(OnValueChanged);
    }

    private void OnValueChanged(bool state)
    {
        if (state)
        {
            _animator.SetBool(IS_OPEN_BOOL_HASH_ID, true);
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.leaderboardtabs);
        }
        else
        {
            _animator.SetBool(IS_OPEN_BOOL_HASH_ID, false);
        }
    }
}
