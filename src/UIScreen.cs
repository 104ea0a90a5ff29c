/*
 * Base for UI screens: IsShowing readable by all but set only by subclasses, a shared background
 * button, timing values and empty Show and SetFocus hooks.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreen : MonoBehaviour
{
    public bool IsShowing { get; protected set; }
    protected bool IsAnimatingInOut = false;
	protected float TimeBetweenRefresh = 0.05f;

    public Button MainBackgroundButton;
    public float TimeToShow = 2.0f;
    public float TimeToHide = 1.0f;

    public virtual void Show(bool state) { }
    public virtual void SetFocus(bool state) { }
}
