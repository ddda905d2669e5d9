/*
 * MutexPanelBase defines the hooks a panel overrides: its group, opening and closing (instant and
 * normal) and touch handling. MutexPanelsManager keeps panels in groups where at most one panel
 * per group is shown, recording the shown index per group with -1 for none. ShowPanel and
 * HidePanel return -1 for an unknown index, 0 when refused or when the panel's own open or close
 * fails, 1 when the panel is already in the requested state and 2 when the state changed. Touch
 * dispatch passes the same event dictionaries to each panel in turn and returns the highest code
 * any panel reports.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Panel类基类
/// </summary>
public class MutexPanelBase : MonoBehaviour
{
    /// <summary>
    /// Panel自身拦截touch事件，不再向后续层级继续传递
    /// </summary>
    public bool m_BlockTouch = true;
    /// <summary>
    /// Panel在处理完touch后拦截后续层级的处理
    /// </summary>
    public bool m_InterruptTouch = true;
    /// <summary>
    /// 获取panel所属的群组
    /// </summary>
    /// <returns></returns>
    public virtual int GetMutexGroup() { return 0; }
    /// <summary>
    /// 瞬间显示panel
    /// </summary>
    public virtual void OpenPanelInstant() { return; }
    /// <summary>
    /// 瞬间隐藏
    /// </summary>
    public virtual void ClosePanelInstant() { return; }

    /// <summary>
    /// 开启panel时执行的动作
    /// </summary>
    /// <returns></returns>
    public virtual bool OpenPanel() { return false; }
    /// <summary>
    /// 关闭panel时执行的动作
    /// </summary>
    /// <returns></returns>
    public virtual bool ClosePanel() { return false; }
    /// <summary>
    /// 处理panel对其的感兴趣的点击事件
    /// </summary>
    /// <param name="pointEvents"></param>
    /// <param name="exceptPoint"></param>
    /// <returns></returns>
    public virtual int ProcessTouchEvent(
        ref Dictionary<int, MyTouchEvent> pointEvents,
        ref Dictionary<int, MyTouchEvent.POINTER_EVENT_TYPE> exceptPoint) { return 0; }

    /// <summary>
    /// 缓存掉弃的TouchEvent
    /// </summary>
    /// <param name="pointEvents"></param>
    /// <param name="exceptPoint"></param>
    /// <returns></returns>
    public virtual int CumulateBlockedTouchEvent(ref Dictionary<int, MyTouchEvent> pointEvents, ref Dictionary<int, MyTouchEvent.POINTER_EVENT_TYPE> exceptPoint)
    { return -1; }
}

/// <summary>
/// Panel类管理器
/// </summary>
public class MutexPanelsManager
{
    /// <summary>
    /// 群组数
    /// </summary>
    private int m_MutexGroupNum = 0;
    /// <summary>
    /// 群组显示的面板
    /// </summary>
    private int[] m_MutexGroupCurrentPanel;
    /// <summary>
    /// 所有Panel
    /// </summary>
    private List<MutexPanelBase> m_MutexPanels = new List<MutexPanelBase>();
    /// <summary>
    /// 管理群组
    /// </summary>
    private Dictionary<int, int> m_MutexPanelGroupMapping = new Dictionary<int, int>();

    /// <summary>
    /// 记录每个点击事件曾经是否被某个Panel处理过
    /// </summary>
    private HashSet<int> m_ShowedPanelIndex = new HashSet<int>();
    /// <summary>
    /// panel类管理，群组数量根据需求配置
    /// </summary>
    /// <param name="MutexGroupNum"></param>
    public MutexPanelsManager(int MutexGroupNum)
    {
        m_MutexPanels.Clear();
        // At least one group always exists, and every group starts with no panel shown.
        m_MutexGroupNum = MutexGroupNum < 1 ? 1 : MutexGroupNum;
        m_MutexGroupCurrentPanel = new int[m_MutexGroupNum];
        for (int i = 0; i < m_MutexGroupCurrentPanel.Length; ++i)
        {
            m_MutexGroupCurrentPanel[i] = -1;
        }
    }
    /// <summary>
    /// 添加新的panel
    /// </summary>
    /// <param name="panel"></param>
    /// <returns></returns>
    public int AddMutexPanel(MutexPanelBase panel)
    {
        m_MutexPanels.Add(panel);
        // The group is clamped into range: with 2 groups, group 5 becomes 1 and -3 becomes 0.
        int Group = panel.GetMutexGroup();
        //simple process
        Group = Group >= m_MutexGroupNum ? m_MutexGroupNum - 1 : Group;
        Group = Group < 0 ? 0 : Group;
        // The key is the panel's list position, and that index is what callers pass back; adding
        // the same panel twice gives it two indexes.
        m_MutexPanelGroupMapping.Add(m_MutexPanels.Count - 1, Group);
        return m_MutexPanels.Count - 1;
    }
    /// <summary>
    /// 显示panel
    /// </summary>
    /// <param name="index"></param>
    /// <param name="bForceShow"></param>
    /// <returns></returns>
    public int ShowPanel(int index, bool bForceShow)
    {
        if (!m_MutexPanelGroupMapping.ContainsKey(index))
        {
            return -1;
        }

        int Group = m_MutexPanelGroupMapping[index];
        int curPanel = m_MutexGroupCurrentPanel[Group];
        //已显示相同的Panel
        if(curPanel == index)
        {
            return 1;
        }
        //当前群组已有其他Panel显示
        if (curPanel >= 0 && !bForceShow)
        {
            Debug.Log("other panel");
            return 0;
        }
        //当前群组没有Panel显示，或强制显示Panel，隐藏已显示Panel，显示新Panel
        bool bSucc = m_MutexPanels[index].OpenPanel();
        if (bSucc)
        {
            if (curPanel >= 0)
            {
                // The replaced panel is closed instantly, not through its ClosePanel.
                m_MutexPanels[curPanel].ClosePanelInstant();
            }
            m_MutexGroupCurrentPanel[Group] = index;
            return 2;
        }
        Debug.Log("not run");
        return 0;
    }
    /// <summary>
    /// 隐藏群组panel
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public int HidePanel(int index)
    {
        if (!m_MutexPanelGroupMapping.ContainsKey(index))
        {
            return -1;
        }

        int Group = m_MutexPanelGroupMapping[index];
        int curPanel = m_MutexGroupCurrentPanel[Group];
        //如果To Hide panel所在组已经显示的另一个panel，那么表明已经隐藏
        if (curPanel == index)
        {
            // If ClosePanel returns false, the panel stays recorded as shown and 0 is returned.
            bool bSucc = m_MutexPanels[index].ClosePanel();
            if (bSucc)
            {
                m_MutexGroupCurrentPanel[Group] = -1;
                return 2;
            }
            else
            {
                return 0;
            }
        }
        else
        {
            // Returns 1 whenever the panel is not its group's current one, whether the group is
            // empty or shows another panel.
            return 1;
        }
    }
    /// <summary>
    /// 调度各个面板，处理grid上产生的事件
    /// </summary>
    /// <param name="pointEvents"></param>
    /// <param name="exceptPoint">该列表用于聚合处理过的触摸点，传递给后面拦截车用来判断是否跳过已处理的点</param>
    /// <returns></returns>
    public int ProcessTouchEvent(ref Dictionary<int, MyTouchEvent> pointEvents, ref Dictionary<int, MyTouchEvent.POINTER_EVENT_TYPE> exceptPoint)
    {
        // The result starts at 0 and keeps the maximum; panels are visited in group order, so
        // later panels see any changes earlier ones made to the dictionaries.
        int result = 0;
        int ret = 0;
        //显示的panel才需要处理
        foreach (int index in m_MutexGroupCurrentPanel)
        {
            if (index >= 0)
            {
                ret = m_MutexPanels[index].ProcessTouchEvent(ref pointEvents, ref exceptPoint);
                result = ret > result ? ret : result;
            }
        }
        return result;
    }
    /// <summary>
    /// 调度各个面板处理触摸事件
    /// </summary>
    /// <param name="pointEvents"></param>
    /// <param name="exceptPoint"></param>
    /// <returns></returns>
    public int ProcessAllPanelsTouchEvent(
        ref Dictionary<int, MyTouchEvent> pointEvents,
        ref Dictionary<int, MyTouchEvent.POINTER_EVENT_TYPE> exceptPoint)
    {
        int returnVal = 0;  //panel manager processed event result
        int ret = 0;        //single panel processed event result
        // The set of shown panels is rebuilt on every call from the per-group state.
        m_ShowedPanelIndex.Clear();

        foreach (int index in m_MutexGroupCurrentPanel)
        {
            if(index >= 0)
            {
                m_ShowedPanelIndex.Add(index);
            }
        }

        // All panels are visited in registration order, shown ones through ProcessTouchEvent and
        // hidden ones through CumulateBlockedTouchEvent; the base version of that returns -1,
        // which can't lower a result that starts at 0.
        for (int i = 0; i < m_MutexPanels.Count; ++i)
        {
            if(m_ShowedPanelIndex.Contains(i))
            {
                ret = m_MutexPanels[i].ProcessTouchEvent(ref pointEvents, ref exceptPoint);
            }
            else
            {
                ret = m_MutexPanels[i].CumulateBlockedTouchEvent(ref pointEvents, ref exceptPoint);
            }
            returnVal = ret > returnVal ? ret : returnVal;
        }

        return returnVal;
    }
    /// <summary>
    /// 判定panel的状态
    /// </summary>
    /// <param name="index"></param>
    /// <returns>返回值1表示未显示。2表示正在显示。0表示已显示其他同组panel</returns>
    public int IsPanelShow(int index)
    {
        // An unknown index reports 1, the same as a panel that is not shown.
        if (!m_MutexPanelGroupMapping.ContainsKey(index))
        {
            return 1;
        }
        int groupIndex = m_MutexPanelGroupMapping[index];
        int curPanel = m_MutexGroupCurrentPanel[groupIndex];
        if (curPanel == index)
        {
            return 2;
        }
        else if (curPanel >= 0)
        {
            return 0;
        }
        return 1;
    }
    /// <summary>
    /// 所有的panel全部隐藏
    /// </summary>
    public void CloseAllPanelInstant()
    {
        // Panels are closed instantly without the success check ShowPanel and HidePanel use, and
        // every group is cleared.
        for (int i = 0; i < m_MutexGroupCurrentPanel.Length; ++i)
        {
            if (m_MutexGroupCurrentPanel[i] >= 0)
            {
                m_MutexPanels[m_MutexGroupCurrentPanel[i]].ClosePanelInstant();
                m_MutexGroupCurrentPanel[i] = -1;
            }
        }
    }
}
