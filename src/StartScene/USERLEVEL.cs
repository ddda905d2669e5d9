namespace StartScene
{
    /// <summary>
    /// Toolbox.m_UserLevel: 0 for a signed-in user; the trial sets 1.
    /// </summary>
    public enum USERLEVEL
    {
        LEVEL_NONEED = 0
    }
}
