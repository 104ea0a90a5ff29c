using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Application-wide state: the screen kind and the driver profiles.
/// </summary>
public class ApplicationManager : FSGSingleton<ApplicationManager>
{
    public List<FSGDriver> RegisteredDrivers;

    /// <summary>
    /// The 2436x1125 screen, which InitLoadingUI also treats as the iPhone X.
    /// </summary>
    public bool IsIphoneX
    {
        get { return Screen.width == 2436 && Screen.height == 1125; }
    }
}
