/*
 * Links one toggle to one control mode. When the toggle turns on, the mode is logged and passed to
 * the race options screen; turning it off does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using FSG.Log;

public class InputControlMode : MonoBehaviour
{
    public GameConstants.ControlMode ControlModeInstance;
    public Toggle InputControlModeToggle;

    private void OnEnable()
    {
        InputControlModeToggle.onValueChanged.AddListener(OnInputToggleValueChange);
    }

    private void OnDisable()
    {
        InputControlModeToggle.onValueChanged.RemoveListener(OnInputToggleValueChange);
    }

    private void OnInputToggleValueChange(bool state)
    {
        if (state)
        {
            FSGDebug.LogFormat("Changing control mode to {0}", ControlModeInstance);
            FSGSingleton<UIManager>.Instance.RaceOptionsUIInstance.UpdateSelectedInputMode(ControlModeInstance);
        }
    }
}
