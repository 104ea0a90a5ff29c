using System.Collections.Generic;

/// <summary>
/// The player's race record: one entry per track and car played, the races run with each driver
/// skin, and the total time played.
/// </summary>
public class PlayerStatistics {
    public List<TrackCarPlayedData> TrackCarsPlayed = new List<TrackCarPlayedData>();
    public Dictionary<string, int> RacesPerDriver = new Dictionary<string, int>();
    public float SecondsPlayed;

    public class TrackCarPlayedData {
        public GameConstants.Tracks Track;
        public GameConstants.CarTypes Car;
        // Indexed by GameConstants.RaceType.
        public int[] RacesPerMode = new int[4];
        // First, second, third and other places.
        public int[] FinishingPlaces = new int[4];
        public int Laps;
        // 0 while there is no lap time.
        public float BestTime;
    }
}
