namespace StartScene.Production
{
    // ProductPageIntent action IDs the delete confirmation page returns
    public enum eProductPageResult
    {
        delete = 12,
        cancel = 13
    }
}
