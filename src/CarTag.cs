using UnityEngine;

/// <summary>
/// Marks which car class a toggle stands for.
/// </summary>
public class CarTag : MonoBehaviour
{
    public GameConstants.CarTypes Car;
}
