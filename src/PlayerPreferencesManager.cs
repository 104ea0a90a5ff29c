/// <summary>
/// Holds the player's preferences.
/// </summary>
public class PlayerPreferencesManager : FSGSingleton<PlayerPreferencesManager>
{
    public PlayerPreferences Prefs = new PlayerPreferences();
}
