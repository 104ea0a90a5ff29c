using UnityEngine;

/// <summary>
/// The player's total XP, kept in PlayerPrefs, and the zero-based level it gives: leaving level n takes
/// EXP_PER_LEVEL * (n + 1) * (n + 2) / 2 XP in total (50, 150, 300, ...).
/// </summary>
public class ExperienceManager : FSGSingleton<ExperienceManager>
{
    private const string EXP_KEY = "PlayerExp";
    private const int EXP_PER_LEVEL = 50;

    public int CurrentExp
    {
        get { return PlayerPrefs.GetInt(EXP_KEY, 0); }
    }

    public void AddPlayerExp(uint exp)
    {
        PlayerPrefs.SetInt(EXP_KEY, CurrentExp + (int)exp);
        PlayerPrefs.Save();
    }

    public int GetPlayerLevel()
    {
        int level = 0;
        while (CurrentExp >= GetNextLevelMaxExp(level))
            level++;
        return level;
    }

    /// <summary>
    /// The level, how far the XP has come within it (0..1), and the total XP.
    /// </summary>
    public void GetPlayerLevel(ref int level, ref float normalisedProgress, ref int exp)
    {
        exp = CurrentExp;
        level = GetPlayerLevel();
        int levelStartExp = GetNextLevelMaxExp(level - 1);
        normalisedProgress = (float)(exp - levelStartExp) / (GetNextLevelMaxExp(level) - levelStartExp);
    }

    /// <summary>
    /// The total XP that takes the player out of the given level; 0 below the first level.
    /// </summary>
    public int GetNextLevelMaxExp(int level)
    {
        return EXP_PER_LEVEL * (level + 1) * (level + 2) / 2;
    }
}
