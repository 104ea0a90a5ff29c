using UnityEngine;

/// <summary>
/// Marks which time of day a toggle stands for.
/// </summary>
public class TimeTag : MonoBehaviour
{
    public GameConstants.DayNight Time;
}
