/// <summary>
/// The game's sound clips; each name is the clip's name under Resources/Sounds.
/// </summary>
public enum SoundNames
{
    click,
    close,
    back,
    select,
    error,
    success,
    slider,
    snap,
    leaderboardtabs,
    tabChange,
    pointsupdate,
    statsupdate,
    yellowPin,
    seriesname,
    australiaFlap,
    usaFlap,
    startRace321,
    tearoff,
    multiplayerBell01,
    multiplayerBell02,
    MPleftroom,
    music,
}
