/// <summary>
/// Share targets by the index ShareMomentsManager reports them with.
/// </summary>
public static class UserShareUtils
{
    public enum SHARE_MEDIA
    {
        SINA = 0
    }
}
