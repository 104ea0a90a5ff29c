/*
 * Records the player's current career series and race index and converts that record to and from
 * JSON using the shared serializer strategy.
 */
using PlayFab.Json;

public class PlayerCareerStatusData {
    public GameConstants.CareerSeries SeriesId;
    /// <summary>
    /// A numeric string counted from zero; the career screen parses it and displays it plus one.
    /// </summary>
    public string RaceSeriesIndex;
    
    // CONSTRUCTOR
    public PlayerCareerStatusData() {

    }

    // SERIALIZATION
    public static string SerializeToJson(PlayerCareerStatusData careerStatusData) {
        return JsonWrapper.SerializeObject(careerStatusData, new FSGSerializerStrategy());
    }

    public static PlayerCareerStatusData DeserializeFromJson(string jsonString) {
        return JsonWrapper.DeserializeObject<PlayerCareerStatusData>(jsonString, new FSGSerializerStrategy());
    }


    // METHODS
    public override string ToString() {
        return string.Format("Stage Id: {0} - Race index: {1}.", SeriesId, RaceSeriesIndex);
    }
}
