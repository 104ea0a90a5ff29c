using FSG.Util.Helpers;

/// <summary>
/// One per track scene: holds the scene's IRDS race camera and statistics.
/// </summary>
public class TrackManager : FSGSingleton<TrackManager> {
  public IRDSCarCamera IRDSCarCameraInstance;
  public IRDSStatistics IRDSStatisticsInstance;

  protected override void Awake() {
    base.Awake();
    this.CheckReferenceSet(IRDSCarCameraInstance);
    this.CheckReferenceSet(IRDSStatisticsInstance);
  }
}
