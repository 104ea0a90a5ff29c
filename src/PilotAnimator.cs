using FSG.Util.Helpers;
using UnityEngine;

/// <summary>
/// The driver model in the cockpit. The player's car hides the helmet for the interior camera.
/// </summary>
public class PilotAnimator : MonoBehaviour {
  public MeshRenderer PilotHelmetMeshRenderer;

  private void Awake() {
    this.CheckReferenceSet(PilotHelmetMeshRenderer);
  }
}
