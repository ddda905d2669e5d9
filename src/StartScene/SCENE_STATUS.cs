namespace StartScene
{
    /// <summary>
    /// Where the welcome page sends the user: root page IDs, and STATUS_MAIN, the AR scene's build
    /// index.
    /// </summary>
    public enum SCENE_STATUS
    {
        STATUS_MAIN = 1,
        STATUS_WELCOME_PAGE = 2,
        // The welcome page itself, as MainPageButton and the sign-out send it.
        STATUS_LOGIN_PAGE = 2,
        STATUS_SIGNUP = 5,
        STATUS_SINGIN = 6
    }
}
