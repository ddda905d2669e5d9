/*
 * Base class for description scene templates, using m_bShow to track whether a scene is shown. The
 * start and close methods refuse to repeat a state they are already in and return false. The fade
 * versions go through StartFadeIn and StartFadeOut, which by default run the begin action and then
 * the end action straight away. The instant versions call ShowDesc or CloseDesc between the two
 * actions.
 */
using UnityEngine;
using System;

public class BaseDescSceneClass : MonoBehaviour {
    protected bool m_bShow;
    public virtual int GetID()
    {
        // The default -1 is the value DescSceneDispatcher compares against the requested mode.
        return -1;
    }
    public virtual void SetDescObjID(int ID) { }
    public virtual void ProcessTouchs(Touch[] touchs) { }
    public virtual bool IsDescObjValid(int ID) { return true; }
    public virtual void StartFadeIn(Action beginAction, Action endAction) {
        if(beginAction != null)
        {
            beginAction();
        }
        if(endAction != null)
        {
            endAction();
        }
    }
    public virtual void StartFadeOut(Action beginAction, Action endAction) {
        if(beginAction != null)
        {
            beginAction();
        }
        if(endAction != null)
        {
            endAction();
        }

    }
    public virtual void ShowDesc() { }
    public virtual void CloseDesc() { }
    public virtual void SetTemplateActive(bool bActive) { }
    public virtual bool CloseDescScreen(Action beginAct, Action endAct)
    {
        if (!m_bShow)
        {
            return false;
        }
        // The flag changes before the fade starts, so a repeated call during the fade is refused.
        m_bShow = false;
        StartFadeOut(beginAct, endAct);
        return true;
    }
    public virtual bool StartDescSreen(Action beginAct, Action endAct)
    {
        if (m_bShow)
        {
            return false;
        }
        m_bShow = true;
        StartFadeIn(beginAct, endAct);
        return true;
    }
    public virtual bool ShowInstant(Action beginAct, Action endAct)
    {
        if (m_bShow)
        {
            return false;
        }
        if (beginAct != null)
        {
            beginAct();
        }
        // Here the begin action runs before the flag is set, while CloseInstant clears the flag
        // before its begin action, so a callback sees a different state on each path.
        m_bShow = true;
        ShowDesc();
        if (endAct != null)
        {
            endAct();
        }
        return true;
    }
    public virtual bool CloseInstant(Action beginAct, Action endAct)
    {
        if (!m_bShow)
        {
            return false;
        }
        m_bShow = false;
        if (beginAct != null)
        {
            beginAct();
        }
        CloseDesc();
        if (endAct != null)
        {
            endAct();
        }
        return true;
    }
}
