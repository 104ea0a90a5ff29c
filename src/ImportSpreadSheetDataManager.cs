using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The AI driver settings imported from the design spreadsheet, shipped as Resources/DriverSettings.csv:
/// one row per track, car class and difficulty; the columns after those three name the
/// IRDSDriverSettings fields they set.
/// </summary>
public class ImportSpreadSheetDataManager {
  public static readonly ImportSpreadSheetDataManager Instance = new ImportSpreadSheetDataManager();
  private const string DRIVER_SETTINGS_RESOURCE = "DriverSettings";
  private Dictionary<string, string[]> _rows;
  private string[] _header;

  /// <summary>
  /// A fresh copy of the sheet's row, so a caller may change it; defaults when the sheet lacks the row.
  /// </summary>
  public IRDSDriverSettings GetDriverSettings(GameConstants.Tracks track, GameConstants.CarTypes carType, GameConstants.AIDifficulty difficulty) {
    if (_rows == null) {
      ImportSheet();
    }
    IRDSDriverSettings settings = new IRDSDriverSettings();
    if (!_rows.TryGetValue(string.Join(",", track, carType, difficulty), out string[] row)) {
      FSG.Log.FSGDebug.LogErrorFormat("No driver settings for {0} {1} {2}.", track, carType, difficulty);
      return settings;
    }
    for (int column = 3; column < _header.Length; column++) {
      FieldInfo field = typeof(IRDSDriverSettings).GetField(_header[column]);
      field.SetValue(settings, Convert.ChangeType(row[column], field.FieldType, CultureInfo.InvariantCulture));
    }
    return settings;
  }

  private void ImportSheet() {
    _rows = new Dictionary<string, string[]>();
    string[] lines = Resources.Load<TextAsset>(DRIVER_SETTINGS_RESOURCE).text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
    _header = lines[0].Split(',');
    for (int i = 1; i < lines.Length; i++) {
      string[] row = lines[i].Split(',');
      _rows[string.Join(",", row[0], row[1], row[2])] = row;
    }
  }
}
