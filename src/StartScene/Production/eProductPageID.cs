namespace StartScene.Production
{
    // page IDs on the product page stack
    public enum eProductPageID
    {
        eConfirmDelete = 5
    }
}
