/*
 * Base class for filter toggles. Awake checks the serialized references, and OnToggleValueChanged
 * is subscribed to OnOffToggle only while enabled. Each change plays a click sound for true or a
 * close sound for false, and subclasses extend the handler and Init, which does nothing here.
 */
using UnityEngine;
using UnityEngine.UI;
using FSG.Util.Helpers;

public class FilterElementHandler : MonoBehaviour
{
	protected void Awake()
	{
		this.CheckReferenceSet(OnState);
		this.CheckReferenceSet(OffState);
		this.CheckReferenceSet(OnOffToggle);
		this.CheckReferenceSet(ToggleInstance);
		this.CheckReferenceSet(OnOffToggleImage);
	}

	public Sprite OnState;
	public Sprite OffState;
	public Toggle OnOffToggle;
	public Toggle ToggleInstance;
	public Image OnOffToggleImage;

	private void OnEnable ()
	{
		OnOffToggle.onValueChanged.AddListener(OnToggleValueChanged);
	}

	private void OnDisable()
	{
		OnOffToggle.onValueChanged.RemoveListener(OnToggleValueChanged);
	}

	protected virtual void OnToggleValueChanged(bool state)
	{
		FSGSingleton<AudioManager>.Instance.PlaySound(state ? SoundNames.click: SoundNames.close);
	}

	public virtual void Init ()
	{
	}
}
