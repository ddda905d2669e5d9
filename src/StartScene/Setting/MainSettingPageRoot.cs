namespace StartScene.Setting
{
    /// <summary>
    /// The settings root (SettingPageRoot, root page 4) as its sub-pages name it.
    /// </summary>
    public static class MainSettingPageRoot
    {
        // page ids of the settings sub-page stack (tab index for the first four)
        public enum PAGEID
        {
            CHANGENAME = 0,
            CHANGEPASS = 1,
            GAME = 2,
            INFO = 3,
            CONFIRM = 4,
        }
    }
}
