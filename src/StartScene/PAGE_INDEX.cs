namespace StartScene
{
    /// <summary>
    /// Page IDs the start scene's pages are stacked by. ACTIVATE_CODE_INPUT and INSTRUCTIONS (the
    /// activation help page) are IDs on the product pages' own stack; INSTRUCTIONS is also the
    /// guide's ID on the root stack.
    /// </summary>
    public static class PAGE_INDEX
    {
        public const int MAIN_START_SCENE_BG = 0;
        public const int MAIN_START_SCENE_BUTTON = 1;
        public const int ACTIVATE_CODE_INPUT = 2;
        public const int INSTRUCTIONS = 3;
        public const int MAIN_START_SCENE_BUTTON_OPTION = 4;
        public const int SIGN_UP = 5;
        public const int SIGN_IN = 6;
    }
}
