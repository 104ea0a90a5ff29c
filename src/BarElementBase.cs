using FSG.Util.Helpers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared base for bar tabs: watches its Toggle, restyles the title text on change and lets
/// subclasses react when the tab turns on.
/// </summary>
public class BarElementBase : MonoBehaviour
{
    public Text TitleText; //Text
    public int FontSizeWhenSelected = 22;
    public Color FontColorWhenSelected;
    public int FontSizeWhenUnSelected = 16;
    public Color FontColorWhenUnSelected;
    public int FontSizeWhenNotInteractable = 16;
    public Color FontColorWhenNotInteractable;

    private bool _isOn;
    private Toggle _toggleComponent; //child element toggle

    public Toggle ToggleButton { get { return _toggleComponent; } }

    private void Awake()
    {
        MonobehaviourHelpers.CheckReferenceSet(this, TitleText);  // Text
        MonobehaviourHelpers.CheckComponentExists(this, ref _toggleComponent); // Toggle
    }

    protected virtual void Start()
    {
        // Cached before the first change so a toggle already on at start does not fire
        // HandleOnState or the click sound.
        _isOn = ToggleButton.isOn;
        UpdateVisualsOnToggle();
        SetDefaultState();
    }

    private void OnEnable()
    {
        // Paired with the removal in OnDisable so a disabled tab never reacts and re-enabling
        // never adds the listener twice; a change made while disabled is taken as it stands.
        _isOn = ToggleButton.isOn;
        ToggleButton.onValueChanged.AddListener(OnToggleValueChanged);
    }

    private void OnDisable()
    {
        ToggleButton.onValueChanged.RemoveListener(OnToggleValueChanged);
    }

    private void OnToggleValueChanged(bool state)
    {
        // Ignores repeat notifications with the same value, so the sound plays once per actual
        // switch.
        if (_isOn != state)
        {
            _isOn = state;
            UpdateVisualsOnToggle(); // refresh the title text visuals
            if (_isOn)
            {
                HandleOnState();
                // Sound plays only on turning on; turning off is silent.
                FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.snap);
            }
        }
    }

    protected virtual void SetDefaultState()
    {
        //to be override by children
    }

    protected virtual void HandleOnState()
    {
        //to be override by children
    }

    protected void UpdateVisualsOnToggle()
    {
        // A non-interactable toggle always gets the disabled style, whatever its on state.
        if (ToggleButton.interactable)
        {
            TitleText.fontSize = _isOn ? FontSizeWhenSelected : FontSizeWhenUnSelected;
            TitleText.color = _isOn ? FontColorWhenSelected : FontColorWhenUnSelected;
        } 
        else
        {
            TitleText.fontSize = FontSizeWhenNotInteractable;
            TitleText.color = FontColorWhenNotInteractable;
        }
    }
}
