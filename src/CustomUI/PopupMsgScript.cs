namespace CustomUI
{
    /// <summary>
    /// The popup message panel's states, as WaitingPanelScript.SetPanelIntent takes them.
    /// </summary>
    public static class PopupMsgScript
    {
        public enum STATE
        {
            // Fades out by itself after its wait time.
            Depress = 2
        }
    }
}
