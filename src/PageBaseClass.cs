using UnityEngine;

/// <summary>
/// The page calls PageStackManager makes, and the values pages store in m_ShowState: 1 shown,
/// 0 closed. A base fade shows or closes the page at once and then calls the end action.
/// </summary>
public partial class PageBaseClass
{
    protected const int SHOW_STATE_SHOW = 1;
    protected const int SHOW_STATE_HIDE = 0;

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
