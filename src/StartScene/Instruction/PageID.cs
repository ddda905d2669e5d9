namespace StartScene.Instruction
{
    /// <summary>
    /// The guide's page ID on the root page stack.
    /// </summary>
    public enum PageID
    {
        PageIDInstruction = 3
    }
}
