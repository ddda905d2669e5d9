/// <summary>
/// A transition's showType: KEEP keeps the old scene on screen while the cover slides in over it.
/// </summary>
public enum NewSceneMode
{
    KEEP = 1
}
