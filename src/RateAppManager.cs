using UnityEngine;

/// <summary>
/// Counts finished races and, once RACES_BEFORE_PROMPT have been run (or when forced), sends the player
/// to the store page to rate the game, once.
/// </summary>
public class RateAppManager : FSGSingleton<RateAppManager>
{
    private const string RACES_KEY = "RateAppRaces";
    private const string PROMPTED_KEY = "RateAppPrompted";
    private const int RACES_BEFORE_PROMPT = 5;

    public void ShowRateApp(bool force)
    {
        int races = PlayerPrefs.GetInt(RACES_KEY, 0) + 1;
        PlayerPrefs.SetInt(RACES_KEY, races);

        if (force || (races >= RACES_BEFORE_PROMPT && PlayerPrefs.GetInt(PROMPTED_KEY, 0) == 0))
        {
            PlayerPrefs.SetInt(PROMPTED_KEY, 1);
            Application.OpenURL(GameConstants.APPLICATION_PAGE);
        }
        PlayerPrefs.Save();
    }
}
