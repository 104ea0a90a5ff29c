/*
 * Runs the bottom navigation bar: it shows the app version, moves a highlight under the main
 * menu's current position every frame while visible, fades its background in or out with a
 * coroutine, and passes keyboard commands to the scrollable main menu. Show ignores a repeat of
 * the current state, stops any fade still running before starting a new one, and on showing makes
 * this bar the active input handler.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using FSG.Util.Helpers;
using static InputManager;

public class BottomBarUI : UIScreen, IInputHandler
{
    private Coroutine _animateCoroutine;
    public Text AppVersionText;
    public RectTransform HoveringSelectingRectTransform;
    public CanvasGroup BottomBarUIBgCanvasGroup;

    private void Awake()
    {
        // The bar starts out visible, so a first Show(true) returns early and neither fades nor
        // takes focus.
        IsShowing = true;
        // NOTE: reference is set before instantiation for the bottom bar because it makes things a whole lot easier than waiting
        MonobehaviourHelpers.CheckReferenceSet(this, AppVersionText);
        MonobehaviourHelpers.CheckReferenceSet(this, BottomBarUIBgCanvasGroup);
        MonobehaviourHelpers.CheckReferenceSet(this, HoveringSelectingRectTransform);
        // set the version of the app
        AppVersionText.text = string.Format("V {0}{1}", Application.version, GameConstants.ENVIRONMENT.Substring(0, 1));
    }

    void Update()
    {
        if (IsShowing)
        {
            // this moves the rect transform to show behind the current selected
            var posOffset = FSGSingleton<UIManager>.Instance.ScrollableMainMenuInstance.NormalisedMenuPosition * 600f - 300f; // 600 is the length of the menu, 300 is the lenght beyond the start position
            // With NormalisedMenuPosition 0.5 the offset is 0.5 * 600 - 300 = 0, the centre; 0
            // gives -300 and 1 gives 300, while y is left unchanged.
            HoveringSelectingRectTransform.localPosition = new Vector2(posOffset, HoveringSelectingRectTransform.localPosition.y);
        }
    }

    // shows or hides the UI with an animation
    public void Show(bool state)
    {
        if (IsShowing == state)
            return;

        IsShowing = state;

        // Stopping the running fade first keeps two coroutines from writing the canvas group alpha
        // at once.
        if (_animateCoroutine != null)
            StopCoroutine(_animateCoroutine);

        _animateCoroutine = StartCoroutine(AnimateShowUI(state));

        SetFocus(state);
    }

    public void SetFocus(bool state)
    {
        // Passing false leaves the current input handler in place, so hiding does not give focus
        // to anything else.
        if (state)
            FSGSingleton<InputManager>.Instance.CurrentActiveInputHandler = this;
    }

    public void OnInputCommand(InputManager.Command command)
    {
        // Every command is ignored unless keyboard controls are switched on.
        if (!FSGSingleton<InputManager>.Instance.KeyboardControls)
        {
            return;
        }

        if (command == InputManager.Command.Left)
        {
            FSGSingleton<UIManager>.Instance.ScrollableMainMenuInstance.ScrollLeft();
        }
        else if (command == InputManager.Command.Right)
        {
            FSGSingleton<UIManager>.Instance.ScrollableMainMenuInstance.ScrollRight();
        }
        else if (command == InputManager.Command.Up)
        {
            FSGSingleton<UIManager>.Instance.ScrollableMainMenuInstance.OnInputCommandUp();
            FSGSingleton<AudioManager>.Instance.PlaySound(SoundNames.select);
        }
        else if (command == InputManager.Command.Escape)
        {
            FSGSingleton<UIManager>.Instance.ShowUI(UIManager.UIScreen.HomeScreen);
        }
    }

    public GameObject GetSelectedGameObject()
    {
        return null;
    }

    private IEnumerator AnimateShowUI(bool state)
    {
        float elapsedTimeAnimation = 0;
        float timeToAnimate = state ? TimeToShow : TimeToHide;

        if (state)
        {
            MainBackgroundButton.gameObject.SetActive(true);
            BottomBarUIBgCanvasGroup.alpha = 0f;
            // Showing replaces the Awake text with one that has no environment letter.
            AppVersionText.text = string.Format("V {0}", Application.version);
        }

        while (elapsedTimeAnimation < timeToAnimate)
        {
            // Elapsed time grows by TimeBetweenRefresh each pass rather than by measured time, so
            // with a show time of 0.5 and a refresh of 0.1 the alpha steps through 0, 0.2, 0.4,
            // 0.6 and 0.8.
            float delta = elapsedTimeAnimation / timeToAnimate;
            BottomBarUIBgCanvasGroup.alpha = state ? delta : 1f - delta;
            elapsedTimeAnimation += TimeBetweenRefresh;
            yield return new WaitForSeconds(TimeBetweenRefresh);
        }

        BottomBarUIBgCanvasGroup.alpha = 1f;
        if (!state)
        {
            MainBackgroundButton.gameObject.SetActive(false);
        }
    }
}
