namespace StartScene.Instruction
{
    /// <summary>
    /// Swipe codes of TouchManager.GetMoveDirection: 1 the finger moved left, 2 right.
    /// </summary>
    public enum SydeRexMoveDirection
    {
        SydeRexMoveDirectionIDLeft = 1,
        SydeRexMoveDirectionIDRight = 2
    }
}
