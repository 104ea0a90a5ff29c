// Stand-in for the IRDS racing AI: race statistics (only what the game reads so far).
public class IRDSStatistics
{
    /// <summary>The local player's car; null outside a race.</summary>
    public static IRDSCarControllerAI CurrentCar;
}
