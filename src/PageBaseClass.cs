using UnityEngine;

/// <summary>
/// The page calls PageStackManager makes, and the values pages store in m_ShowState: 1 shown,
/// 0 closed, under each name the page groups use. A base fade shows or closes the page at once
/// and then calls the end action.
/// </summary>
public partial class PageBaseClass
{
    protected const int SHOW_STATE_SHOW = 1;
    protected const int SHOW_STATE_HIDE = 0;

    public static class ShowState
    {
        public const int SHOW = 1;
        public const int HIDE = 0;
    }

    public static class PageShowState
    {
        public const int SHOWN = 1;
        public const int CLOSED = 0;
    }

    public static class ShowStateEnum
    {
        public const int E_Show = 1;
        public const int E_Close = 0;
    }

    public enum SHOWSTATE
    {
        Closed = 0,
        Showing = 1
    }

    public enum WindowsShowState
    {
        WindowsShowStateIDClose = 0,
        WindowsShowStateIDShow = 1
    }

    /// <summary>
    /// The ID PageStackManager maps the page by; -1 for a page that has none.
    /// </summary>
    public virtual int GetPageID()
    {
        return -1;
    }

    public virtual void OnInFocus()
    {
    }

    public virtual void OnLostFocus()
    {
    }

    public virtual void StartFadeIn(System.Action endAction)
    {
        ShowPage();
        if (endAction != null)
            endAction();
    }

    public virtual void StartFadeOut(System.Action endAction)
    {
        ClosePage();
        if (endAction != null)
            endAction();
    }
}
