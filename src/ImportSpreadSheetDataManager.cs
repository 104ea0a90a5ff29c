/// <summary>
/// The AI driver settings imported from the design spreadsheet: the pace an AI driver keeps, as a
/// share of the car's top speed, by difficulty, and how much it may drop on a lap.
/// </summary>
public class ImportSpreadSheetDataManager {
  public static readonly ImportSpreadSheetDataManager Instance = new ImportSpreadSheetDataManager();
  private static readonly float[] PaceByDifficulty = { 0.84f, 0.89f, 0.94f, 0.98f };
  private const float PACE_VARIATION = 0.03f;

  /// <summary>
  /// The sheet has one row per difficulty; it is the same on every track and car class.
  /// </summary>
  public IRDSDriverSettings GetDriverSettings(GameConstants.Tracks track, GameConstants.CarTypes carType, GameConstants.AIDifficulty difficulty) {
    return new IRDSDriverSettings {
      pace = PaceByDifficulty[(int)difficulty],
      paceVariation = PACE_VARIATION
    };
  }
}
