/// <summary>
/// How a video group plays its clips: in order once, in order round and round, or at random.
/// </summary>
public enum VideoPlayOrder
{
    Sequence = 0,
    Repeat = 1,
    Random = 2
}
