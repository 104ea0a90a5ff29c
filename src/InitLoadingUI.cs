/*
 * Runs the startup screen. The logo shows for 5 s, then a progress bar fills over a fixed 5 s,
 * whatever the real progress, while WaitThenLoad's bootstrap load runs. Once the bar has finished
 * and the load reports done or at least 0.9 progress, AnimateHide fades the canvas group and then
 * lets the loaded scene activate. The fake timer and the real load are independent, so the screen
 * waits for whichever ends later.
 */
using System.Collections.Generic;
using MovementEffects;
using FSG.Util.Helpers;
using FSG.Log;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameTypes;


public class InitLoadingUI : UIScreen
{
    public Text LoadingTipsText;
    public Text LoadingPercentageText;
    public Image FSGLogoImage;
    public Image LoadingBarFillImage;
    public WaitThenLoad WaitThenLoadInstance;
    public CanvasGroup InitLoadingCanvasGroup;
    public AspectRatioFitter SplashBgRatioFitter;
    
    private bool _hasFakeLoaded;
    private bool _isActivatingScene;
    /// <summary>
    /// Starts true, so Update spends the first 5 s on the logo before reusing _elapsedTimeLoading
    /// for the bar.
    /// </summary>
    private bool _isAnimatingFSGLogo = true;

    private float _elapsedTimeLoading = 0.0f;
    private const float MIN_ALPHA = 0.5f;
    private const float TOTAL_TIME_TO_FAKE_LOAD = 5.0f;
    private const float TOTAL_TIME_TO_ANIMATE_FSG_LOGO = 5.0f;

    #region MonobehaviourCalls
    private void Awake()
    {
        this.CheckReferenceSet(LoadingTipsText);
        this.CheckReferenceSet(SplashBgRatioFitter);
        this.CheckReferenceSet(LoadingBarFillImage);
        this.CheckReferenceSet(WaitThenLoadInstance);
        this.CheckReferenceSet(LoadingPercentageText);
        this.CheckReferenceSet(InitLoadingCanvasGroup);

        MainBackgroundButton.gameObject.SetActive(true);
        InitLoadingCanvasGroup.alpha = 1;
        LoadingBarFillImage.fillAmount = 0.0f;
        LoadingTipsText.text = GameConstants.GetRandomLoadingTip();
        // Only an exact 2436 by 1125 screen fits the splash inside its parent; every other size
        // makes it cover the parent.
        if (Screen.width == 2436 && Screen.height == 1125)
        {
            SplashBgRatioFitter.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
        }
        else
        {
            SplashBgRatioFitter.aspectMode = AspectRatioFitter.AspectMode.EnvelopeParent;
        }
    }

    private void Update()
    {
        if (_isAnimatingFSGLogo)
        {
            if (_elapsedTimeLoading < TOTAL_TIME_TO_ANIMATE_FSG_LOGO)
            {
                _elapsedTimeLoading += Time.deltaTime;
            }
            else
            {
                _elapsedTimeLoading = 0.0f;
                IsAnimatingInOut = true;
                _isAnimatingFSGLogo = false;
                FSGLogoImage.gameObject.SetActive(false);
            }
            return;
        }

        
        if (IsAnimatingInOut)
        {
            _elapsedTimeLoading += Time.deltaTime;
            float timeInPercent = Mathf.Clamp01(_elapsedTimeLoading / TOTAL_TIME_TO_FAKE_LOAD);
            LoadingBarFillImage.fillAmount = timeInPercent;
            // Shows whole percentages; for example, 2.5 s elapsed gives a fill of 0.5 and "50 %".
            LoadingPercentageText.text = string.Format("{0:0} %", timeInPercent * 100);

            if (_elapsedTimeLoading > TOTAL_TIME_TO_FAKE_LOAD)
            {
                _hasFakeLoaded = true;
                IsAnimatingInOut = false;
            }
        }

        if (WaitThenLoadInstance.LoadBootStrapOperation == null)
        {
            return;
        }

        // Unity holds an async scene load at 0.9 progress while scene activation is off, so 0.9
        // counts as loaded here.
        if (WaitThenLoadInstance.LoadBootStrapOperation.isDone ||
             WaitThenLoadInstance.LoadBootStrapOperation.progress >= 0.9f)
        {
            // _isActivatingScene ensures the hide coroutine starts only once, even though Update
            // keeps running every frame.
            if (_hasFakeLoaded && !_isActivatingScene)
            {
                _isActivatingScene = true;
                Timing.RunCoroutine(AnimateHide());
            }
        }
    }
    #endregion

    #region CoRoutines
    private IEnumerator<float> AnimateHide()
    {
        IsAnimatingInOut = false;
        float elapsedTimeAnimation = 0f;

        while (elapsedTimeAnimation < TimeToHide)
        {
            float delta = elapsedTimeAnimation / TimeToHide;
            // The computed value starts at 1.5 and drops toward 0.5, so the fade ends near
            // MIN_ALPHA rather than at 0.
            InitLoadingCanvasGroup.alpha = 1f - delta + MIN_ALPHA;

            elapsedTimeAnimation += TimeBetweenRefresh;

            yield return Timing.WaitForSeconds(TimeBetweenRefresh);
        }

        WaitThenLoadInstance.LoadBootStrapOperation.allowSceneActivation = true;
    }
    #endregion
}
