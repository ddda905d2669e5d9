namespace ActivateInfo
{
    public enum ActivateStat
    {
        NotActivated = 0,
        Activated = 1,
        // granted to special users; it counts as activated
        EActivateStat_ENABLE_FOREVER = Activated
    }
}
