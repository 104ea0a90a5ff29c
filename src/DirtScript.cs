using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dirt thrown up while racing builds on the local player's view (the images of the UI's dirt
/// canvas) and a visor tear-off wipes it. The car starts with max(MIN_NUMBER_OF_TEAR_OFFS,
/// laps / NUMBER_LAPS_TO_ADD_TEAR_OFF) tear-offs. Starts disabled; MPAPI enables it once the car
/// is set up.
/// </summary>
public class DirtScript : MonoBehaviour {
  /// <summary>Dirt gained per metre driven; 1 is a fully covered view.</summary>
  public float DirtPerMetre = 0.001f;
  private Rigidbody _rigidBody;
  private Image[] _dirtImages;
  private float _dirt;

  public int RemainingVisorUses { get; private set; }
  public bool CanVisorClean => RemainingVisorUses > 0;

  private void Awake() {
    _rigidBody = GetComponent<Rigidbody>();
    _dirtImages = FSGSingleton<UIManager>.Instance.DirtOnScreenCanvas.GetComponentsInChildren<Image>(true);
    RemainingVisorUses = Mathf.Max(GameConstants.MIN_NUMBER_OF_TEAR_OFFS, IRDSStatistics.totalLaps / GameConstants.NUMBER_LAPS_TO_ADD_TEAR_OFF);
    SetDirt(0f);
  }

  private void Update() {
    if (IRDSStatistics.canRace && IRDSStatistics.CurrentCar != null && IRDSStatistics.CurrentCar.gameObject == gameObject) {
      SetDirt(Mathf.Min(1f, _dirt + _rigidBody.velocity.magnitude * Time.deltaTime * DirtPerMetre));
    }
  }

  /// <summary>
  /// Uses one tear-off, if any is left, and returns how many remain.
  /// </summary>
  public int TryCleanScreen() {
    if (RemainingVisorUses > 0) {
      RemainingVisorUses--;
      SetDirt(0f);
    }

    return RemainingVisorUses;
  }

  private void SetDirt(float dirt) {
    _dirt = dirt;

    foreach (Image image in _dirtImages) {
      Color color = image.color;
      color.a = dirt;
      image.color = color;
    }
  }
}
