using FSG.Util.Helpers;
using UnityEngine;

/// <summary>
/// The 3D car shown on the menus: one model per GameConstants.CarTypes (in enum order) under a
/// pivot that is turned to a set angle for each screen. It starts as the player's last played car
/// in its chosen livery.
/// </summary>
public class CarRenderTexture : FSGSingleton<CarRenderTexture>
{
    public Transform CarPivot;
    public Renderer[] CarRenderers;

    protected override void Awake()
    {
        base.Awake();
        this.CheckReferenceSet(CarPivot);
        this.CheckArrayReferenceSet(CarRenderers);
    }

    private void Start()
    {
        GameConstants.CarTypes carType = FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Cars.LastPlayedCarType;
        SetCarTexture(FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Cars.GetDriverForCarType(carType), carType);
    }

    public void Show(bool state)
    {
        CarPivot.gameObject.SetActive(state);
    }

    public void SetCarRotationForScreen(UIManager.UIScreen screen)
    {
        float angle;
        switch (screen)
        {
            case UIManager.UIScreen.HomeScreen:
                angle = 210f;
                break;
            case UIManager.UIScreen.SinglePlayer:
                angle = 150f;
                break;
            case UIManager.UIScreen.EndOfGame:
            case UIManager.UIScreen.EndOfGameCareer:
                angle = 225f;
                break;
            case UIManager.UIScreen.StatisticsScreen:
                angle = 135f;
                break;
            default:
                angle = 180f;
                break;
        }

        CarPivot.localEulerAngles = new Vector3(0f, angle, 0f);
    }

    /// <summary>
    /// Shows the model of the car type wearing the driver's livery.
    /// </summary>
    public void SetCarTexture(GameConstants.Driver driver, GameConstants.CarTypes carType)
    {
        for (int i = 0; i < CarRenderers.Length; i++)
        {
            CarRenderers[i].gameObject.SetActive(i == (int)carType);
        }

        CarRenderers[(int)carType].material.mainTexture = GameConstants.GetDriverResource(driver, carType);
    }
}
