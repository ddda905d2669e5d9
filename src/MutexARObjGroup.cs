/*
 * Chooses one active root object among several tracked targets, each known by its index into
 * m_TrackableNames. Callers register a root per index and report detections and losses. The first
 * detected target stays active until it is lost, and then the lowest-index target still detected
 * takes over. IsRootChanged reports and consumes a change of active index, and the three state
 * methods lock on m_MutexStates so reports from other threads stay consistent.
 */
using UnityEngine;

[System.Serializable]
public class MutexARObjGroup
{
    public string[] m_TrackableNames;

    private GameObject[] m_RootObjs;
    private bool[] m_MutexStates;
    private int m_DetectedIndex = -1;
    private int m_DetectedIndex_Pre = -1;

    /// <summary>
    /// Must run before the other methods; it sizes both arrays to the number of names and clears
    /// them.
    /// </summary>
    public void Init()
    {
        if (m_TrackableNames.Length > 0)
        {
            m_RootObjs = new GameObject[m_TrackableNames.Length];
            m_MutexStates = new bool[m_TrackableNames.Length];
        }
        for (int i = 0; i < m_TrackableNames.Length; ++i)
        {
            m_RootObjs[i] = null;
            m_MutexStates[i] = false;
        }
    }
    /// <summary>
    /// 设置每个ID对应的TrackableBehaviour父物体
    /// </summary>
    /// <param name="index"></param>
    /// <param name="rootobj"></param>
    public void SetTrackableObj(int index, GameObject rootobj)
    {
        if (index >= 0 && index < m_TrackableNames.Length)
        {
            m_RootObjs[index] = rootobj;
        }
    }
    /// <summary>
    /// 记录识别到的状态
    /// </summary>
    /// <param name="index"></param>
    public void SetTrackerDetected(int index)
    {
        lock(m_MutexStates)
        {
            if (index >= 0 && index < m_TrackableNames.Length)
            {
                // A detection for an index with no registered root is ignored, so that target can
                // never become active.
                if (null == m_RootObjs[index])
                {
                    return;
                }
                m_MutexStates[index] = true;
                // While another target is active, a new detection is only recorded and does not
                // take over.
                if (m_DetectedIndex < 0)
                {
                    m_DetectedIndex = index;
                    // Setting the previous index too means the first activation is not reported by
                    // IsRootChanged; only a handover after a loss is.
                    m_DetectedIndex_Pre = index;
                }
            }
        }
    }
    /// <summary>
    /// 记录丢失状态
    /// </summary>
    /// <param name="index"></param>
    public void SetTrackerLost(int index)
    {
        lock(m_MutexStates)
        {
            if (index >= 0 && index < m_TrackableNames.Length)
            {
                // When nothing is active, a loss leaves the recorded state untouched.
                if (m_DetectedIndex >= 0)
                {
                    m_MutexStates[index] = false;
                    if (m_DetectedIndex == index)
                    {
                        //当前激活的识别物丢失，寻找新的激活识别物
                        for (int i = 0; i < m_MutexStates.Length; ++i)
                        {
                            if (m_MutexStates[i])
                            {
                                m_DetectedIndex = i;
                                return;
                            }
                        }
                        //都没找到，赋值为-1
                        m_DetectedIndex = -1;
                        // When no target remains, both indexes return to -1 together, so losing
                        // everything is not reported as a change.
                        m_DetectedIndex_Pre = -1;
                    }
                }
            }
        }
    }
    /// <summary>
    /// 激活的识别物改变了没，上一次与当前状态不同，即为改变
    /// 必须getRootObj之前调用，否则会影响结果
    /// </summary>
    /// <returns></returns>
    public bool IsRootChanged()
    {
        lock(m_MutexStates)
        {
            if (m_DetectedIndex_Pre != m_DetectedIndex)
            {
                m_DetectedIndex_Pre = m_DetectedIndex;
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// 获取激活的ARObj父物体
    /// </summary>
    /// <returns></returns>
    public GameObject GetDetectedRoot()
    {
        // Read once: a loss reported on another thread may set the index to -1 meanwhile.
        int index = m_DetectedIndex;
        if (index >= 0)
        {
            return m_RootObjs[index];
        }
        return null;
    }
    /// <summary>
    /// 获取可用的ARObj
    /// </summary>
    /// <returns></returns>
    public GameObject GetRootObj()
    {
        // With nothing detected it falls back to the root at index 0, which is null if that root
        // was never set.
        int index = m_DetectedIndex;
        if (index >= 0)
        {
            return m_RootObjs[index];
        }
        if (m_RootObjs.Length > 0)
        {
            return m_RootObjs[0];
        }
        return null;
    }
}
