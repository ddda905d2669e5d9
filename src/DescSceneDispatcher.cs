/*
 * Holds several description scene templates and routes calls to the one chosen by
 * PrepareDescSceneMode, which must run first; until then every start or close returns false. The
 * close actions stored by SetCloseAction are used by the close methods that take no arguments.
 */
using UnityEngine;
using System;

public class DescSceneDispatcher : MonoBehaviour
{
    /// <summary>
    /// 描述场景支持多种渲染类型，配置数组
    /// </summary>
    public BaseDescSceneClass[] m_DescSceneTemplate;
    /// <summary>
    /// -1 means no template has been prepared yet.
    /// </summary>
    private int m_ActiveIndex = -1;

    private Action m_CloseAction_Begin;
    private Action m_CloseAction_End;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        
	}

    public void SetCloseAction(Action beginAct, Action endAct)
    {
        m_CloseAction_Begin = beginAct;
        m_CloseAction_End = endAct;
    }
    public bool PrepareDescSceneMode(int mode, int ID)
    {
        bool bFindSuitableTemplate = false;
        // Every template whose ID matches and accepts the object is activated, and the last one
        // wins: with IDs [1, 2, 1] and mode 1, templates 0 and 2 are activated and index 2 becomes
        // active.
        for (int i = 0; i < m_DescSceneTemplate.Length; ++i)
        {
            if (m_DescSceneTemplate[i].GetID() == mode)
            {
                if (m_DescSceneTemplate[i].IsDescObjValid(ID))
                {
                    m_ActiveIndex = i;
                    m_DescSceneTemplate[i].SetTemplateActive(true);
                    m_DescSceneTemplate[i].SetDescObjID(ID);
                    bFindSuitableTemplate = true;
                }
                else 
                {
                    m_DescSceneTemplate[i].SetTemplateActive(false);
                }
            }
            else
            {
                m_DescSceneTemplate[i].SetTemplateActive(false);
            }
        }
        // When nothing matches, every template is deactivated but the previously active index is
        // kept.
        return bFindSuitableTemplate;
    }
    private void SetDescObjID(int ID)
    {
        if (m_ActiveIndex >= 0)
        {
            m_DescSceneTemplate[m_ActiveIndex].SetDescObjID(ID);
        }
    }
    public void ProcessTouchs(Touch[] touchs)
    {
        if (m_ActiveIndex >= 0)
        {
            m_DescSceneTemplate[m_ActiveIndex].ProcessTouchs(touchs);
        }
    }

    private void StartFadeIn(Action beginAction, Action endAction)
    {
        if (m_ActiveIndex >= 0)
        {
            m_DescSceneTemplate[m_ActiveIndex].StartFadeIn(beginAction, endAction);
        }
    }
    public bool StartDescScene(Action beginAction, Action endAction)
    {
        if (m_ActiveIndex >= 0)
        {
            return m_DescSceneTemplate[m_ActiveIndex].StartDescSreen(beginAction, endAction);
        }
        return false;
    }
    private void StartFadeOut(Action beginAction, Action endAction)
    {
        if (m_ActiveIndex >= 0)
        {
            m_DescSceneTemplate[m_ActiveIndex].StartFadeOut(beginAction, endAction);
        }
    }
    public bool CloseDescScene()
    {
        if (m_ActiveIndex >= 0)
        {
            // If SetCloseAction was never called, both actions are null, and the base template
            // checks for null before calling them.
            return m_DescSceneTemplate[m_ActiveIndex].CloseDescScreen(m_CloseAction_Begin, m_CloseAction_End);
        }
        return false;
    }
    public bool CloseDescScene(Action beginact, Action endact)
    {
        if(m_ActiveIndex >= 0)
        {
            return m_DescSceneTemplate[m_ActiveIndex].CloseDescScreen(beginact, endact);
        }
        return false;
    }

    public bool StartDescSceneInstant(Action beginAction, Action endAction)
    {
        if (m_ActiveIndex >= 0)
        {
            return m_DescSceneTemplate[m_ActiveIndex].ShowInstant(beginAction, endAction);
        }
        return false;
    }
    public bool CloseDescSceneInstant()
    {
        if (m_ActiveIndex >= 0)
        {
            return m_DescSceneTemplate[m_ActiveIndex].CloseInstant(m_CloseAction_Begin, m_CloseAction_End);
        }
        return false;
    }
    public bool CloseDescSceneInstant(Action beginact, Action endact)
    {
        if(m_ActiveIndex >= 0)
        {
            return m_DescSceneTemplate[m_ActiveIndex].CloseInstant(beginact, endact);
        }
        return false;
    }
}
