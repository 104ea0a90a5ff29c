/*
 * Writes the slider's value into a text field through TextTemplate, whose {0} slot receives the
 * float, each time the slider changes; nothing is written before the first change.
 */
using UnityEngine;
using UnityEngine.UI;
using FSG.Util.Helpers;

[RequireComponent(typeof(Slider))]
public class SliderValueTextChange : MonoBehaviour 
{
    public Text TextAreaToPlace;
    public string TextTemplate;
    Slider _slider;

    void Awake()
    {
        MonobehaviourHelpers.CheckReferenceSet(this, TextAreaToPlace);
        MonobehaviourHelpers.CheckComponentExists(this, ref _slider);
        _slider.onValueChanged.AddListener(UpdateText);
    }

	public void UpdateText(float value)
	{
        TextAreaToPlace.text = string.Format(TextTemplate, value);	
	}
}
