// Stands in for the racing AI's level-load settings: the next race's car and grid slot, each car's driver settings.
using UnityEngine;

public class IRDSLevelLoadVariables : MonoBehaviour
{
    static IRDSLevelLoadVariables s_Instance;
    public string selectedCar { get; set; }
    public int gridPosNumber { get; set; }
    public IRDSDriverSettings[] driverSettings = new IRDSDriverSettings[16];

    void Awake() { s_Instance = this; }

    internal static IRDSDriverSettings SettingsFor(int carIndex)
    {
        IRDSDriverSettings settings = s_Instance != null && carIndex < s_Instance.driverSettings.Length ? s_Instance.driverSettings[carIndex] : null;
        return settings ?? new IRDSDriverSettings();
    }
}

[System.Serializable]
public class IRDSDriverSettings
{
    /// <summary>Fraction of the car's top speed the driver runs at.</summary>
    public float pace = 0.9f;
    /// <summary>Most the pace drops on a lap (a fraction of it).</summary>
    public float paceVariation = 0.03f;
}
