namespace StartScene.Instruction
{
    /// <summary>
    /// PushPage's initstat: any value but 0 (fade in) shows the page at once.
    /// </summary>
    public enum PageTransitionAnimationID
    {
        PageTransitionAnimationIDDirect = 1
    }
}
