/// <summary>
/// Load and play results of the video players; failures are negative, so a failed load refuses
/// PlayMovie.
/// </summary>
public enum VideoPlayStat
{
    EncounterError = -3,
    StartFailed = -2,
    LoadFailed = -1,
    LoadSuccess = 0,
    ReadyToPlay = 1,
    PlayStart = 2,
    ReachEnd = 3
}
