/// <summary>
/// What PageStackManager calls on each page it stacks.
/// </summary>
public interface IPageInterf
{
    int GetPageID();
    int GetPageState();
    void ShowPage();
    void ClosePage();
    void SetIntent(object obj);
    void OnInFocus();
    void OnLostFocus();
    void StartFadeIn(System.Action endAction);
    void StartFadeOut(System.Action endAction);
}
