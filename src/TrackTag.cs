using UnityEngine;

/// <summary>
/// Marks which track a toggle stands for.
/// </summary>
public class TrackTag : MonoBehaviour
{
    public GameConstants.Tracks Track;
}
