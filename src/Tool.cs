/*
 * Tracks mouse or touch pointers that start inside a screen-space input region and gives each one
 * an event every frame. A pointer gets down when it starts, move when it shifts by more than 0.2
 * pixels and keep when it stays still. On release it gets click or up, depending on whether it
 * lasted under half a second. MyTouchEvent holds one pointer's id, position and start time, and
 * WindowTouchEventProcessor.m_PointEvents keys these by pointer id. Each frame a caller runs
 * UpdatePointers, reads the dictionary, then calls ClearDeadPoint. ClearDeadPoint removes the
 * pointers marked up or click, which keep their final event until then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MyTouchEvent
{
    public enum POINTER_EVENT_TYPE
    {
        PT_DOWN,
        PT_MOVE,
        PT_UP,
        PT_CLICK,
        PT_KEEP
    }
    
    /// <summary>
    /// Set only when the event is created as PT_DOWN and left at 0 otherwise. The release checks
    /// subtract it from Time.time.
    /// </summary>
    private float m_BeginTime;

    private int m_PointerID;
    private int m_CustomValue;

    /// <summary>
    /// Seconds allowed between down and release for the release to count as a click: down at 3.0
    /// and release at 3.3 gives PT_CLICK, while release at 3.6 gives PT_UP.
    /// </summary>
    public const float CLICKTIMELIMIT = 0.5f;

    public MyTouchEvent(int pID, Vector2 pPos, POINTER_EVENT_TYPE pEvent, float time)
    {
        Position = pPos;
        m_PointerID = pID;
        // PrevPosition is only set here. The update code changes only Position.
        PrevPosition = Position;
        PointerEvent = pEvent;
        if (PointerEvent == POINTER_EVENT_TYPE.PT_DOWN)
        {
            m_BeginTime = time;
        }
        
    }

    public float BeginTime
    {
        get
        {
            return m_BeginTime;
        }
    }

    public int PointerID
    {
        get
        {
            return m_PointerID;
        }
    }

    public int CustomValue
    {
        get
        {
            return m_CustomValue;
        }
        set
        {
            m_CustomValue = value;
        }
    }

    public Vector2 Position { get; set; }
    public Vector2 PrevPosition { get; set; }
    public POINTER_EVENT_TYPE PointerEvent { get; set; }
}

public class WindowTouchEventProcessor : MonoBehaviour
{
    /// <summary>
    /// Given in fractions of the screen. At Start, CalculateInputRect turns it into pixels, but
    /// only when its width is above zero.
    /// </summary>
    public Rect m_RelativeInputRegion;
    
    /// <summary>
    /// Live pointers by id: 0 for the mouse and the fingerId for each touch.
    /// </summary>
    [HideInInspector]
    public Dictionary<int, MyTouchEvent> m_PointEvents = new Dictionary<int, MyTouchEvent>();

    private float m_ScreenWidth = 1280.0f;
    private float m_ScreenHeight = 720.0f;
    
    /// <summary>
    /// Pixel rectangle a pointer must start in. It is set from m_RelativeInputRegion at Start or by
    /// SetInputRect.
    /// </summary>
    [HideInInspector]
    public Rect m_InputRegion = new Rect();

    /// <summary>
    /// Reused scratch collections. ClearDeadPoint gathers ids here because a Dictionary cannot be
    /// changed while it is being enumerated. m_TempIndexDic maps each fingerId to its index in the
    /// current Touch array.
    /// </summary>
    List<int> deletelist = new List<int>();
    Dictionary<int, int> m_TempIndexDic = new Dictionary<int, int>();

    public float m_IdleLimit = 10.0f;

    private void Awake()
    {
        m_PointEvents.Clear();
    }

    // Use this for initialization
    void Start()
    {
        // The screen size is read only once here, so a later resolution change does not move the
        // region.
        m_ScreenWidth = Convert.ToSingle(Screen.width);
        m_ScreenHeight = Convert.ToSingle(Screen.height);
        CalculateInputRect();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void ClearEvent()
    {
        m_PointEvents.Clear();
    }

    public void UpdatePointers(Touch[] points)
    {
        // A Singleton flag chooses the input source. In mouse mode the points argument is ignored.
        if (Singleton<Toolbox>.Instance.m_bUseTouch)
        {
            UpdateTouchPointers(points);
        }
        else
        {
            UpdateMousePointers();
        }
    }

    public void UpdateMousePointers()
    {
        float time = Time.time;
        Vector2 pt = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        // The mouse uses only the left button and pointer id 0. A press that starts outside the
        // region is never tracked, but a tracked press keeps being followed after it leaves the
        // region.
        if (m_PointEvents.ContainsKey(0))
        {
            if (Input.GetMouseButton(0))
            {
                if (FastCalcuDist(m_PointEvents[0].Position, pt))
                {
                    m_PointEvents[0].PointerEvent = MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE;
                    m_PointEvents[0].Position = pt;
                }
                else
                {
                    m_PointEvents[0].PointerEvent = MyTouchEvent.POINTER_EVENT_TYPE.PT_KEEP;
                }
            }
            else
            {
                if (time - m_PointEvents[0].BeginTime < MyTouchEvent.CLICKTIMELIMIT)
                {
                    m_PointEvents[0].PointerEvent = MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK;
                }
                else
                {
                    m_PointEvents[0].PointerEvent = MyTouchEvent.POINTER_EVENT_TYPE.PT_UP;
                }
            }
        }
        else
        {
            if (Input.GetMouseButton(0) && m_InputRegion.Contains(pt))
            {
                m_PointEvents.Add(0, new MyTouchEvent(0, pt, MyTouchEvent.POINTER_EVENT_TYPE.PT_DOWN, time));
            }
        }
    }

    public void UpdateTouchPointers(Touch[] points)
    {
        float time = Time.time;
        m_TempIndexDic.Clear();
        for (int i = 0; i < points.Length; ++i)
        {
            if (m_TempIndexDic.ContainsKey(points[i].fingerId))
            {
                m_TempIndexDic[points[i].fingerId] = i;
            }
            else
            {
                m_TempIndexDic.Add(points[i].fingerId, i);
            }
        }

        // Existing pointers get their events first, and their values are changed in place because
        // MyTouchEvent is a class. New touches are added only after this loop, because adding to
        // the dictionary during enumeration would throw.
        foreach (KeyValuePair<int, MyTouchEvent> pair in m_PointEvents)
        {
            // A tracked finger that is missing from this frame's touches counts as released.
            if (!m_TempIndexDic.ContainsKey(pair.Key))
            {
                if (time - pair.Value.BeginTime < MyTouchEvent.CLICKTIMELIMIT)
                {
                    pair.Value.PointerEvent = MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK;
                }
                else
                {
                    pair.Value.PointerEvent = MyTouchEvent.POINTER_EVENT_TYPE.PT_UP;
                }
            }
            else
            {
                Touch touch = points[m_TempIndexDic[pair.Key]];
                // The checks run in order: a stationary finger gets keep first. Next, a finger
                // that leaves the region ends as PT_UP, never as a click. Then Ended or Canceled
                // uses the click time rule, and last comes movement.
                if (touch.phase == TouchPhase.Stationary)
                {
                    pair.Value.PointerEvent = MyTouchEvent.POINTER_EVENT_TYPE.PT_KEEP;
                }
                else if (!m_InputRegion.Contains(touch.position))
                {
                    pair.Value.PointerEvent = MyTouchEvent.POINTER_EVENT_TYPE.PT_UP;
                }
                else if (touch.phase == TouchPhase.Ended
                    || touch.phase == TouchPhase.Canceled)
                {
                    if (time - pair.Value.BeginTime < MyTouchEvent.CLICKTIMELIMIT)
                    {
                        pair.Value.PointerEvent = MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK;
                    }
                    else
                    {
                        pair.Value.PointerEvent = MyTouchEvent.POINTER_EVENT_TYPE.PT_UP;
                    }
                }
                else if (FastCalcuDist(pair.Value.Position, touch.position))
                {
                    pair.Value.PointerEvent = MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE;
                    pair.Value.Position = touch.position;
                }
                else
                {
                    pair.Value.PointerEvent = MyTouchEvent.POINTER_EVENT_TYPE.PT_KEEP;
                }
            }
            
        }
        for (int i = 0; i < points.Length; ++i)
        {
            // A new pointer needs an unseen fingerId, a position inside the region and a phase
            // that has not ended. A tap that begins and ends within one frame therefore produces
            // no event.
            if (!m_PointEvents.ContainsKey(points[i].fingerId)
                && m_InputRegion.Contains(points[i].position)
                && points[i].phase != TouchPhase.Ended
                && points[i].phase != TouchPhase.Canceled)
            {
                m_PointEvents.Add(points[i].fingerId, new MyTouchEvent(points[i].fingerId, points[i].position,
                    MyTouchEvent.POINTER_EVENT_TYPE.PT_DOWN, time));
            }
        }
    }

    public void ClearDeadPoint()
    {
        deletelist.Clear();
        foreach (KeyValuePair<int, MyTouchEvent> pair in m_PointEvents)
        {
            if (pair.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_UP
                || pair.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK)
            {
                deletelist.Add(pair.Key);
            }
        }
        for (int i = 0; i < deletelist.Count; i++)
        {
            m_PointEvents.Remove(deletelist[i]);
        }
    }

    //快速计算两点之间的距离（防止移动端卡顿）
    private bool FastCalcuDist(Vector2 pos1,Vector2 pos2) {
        // Adds the absolute x and y differences instead of taking a square root: (100,100) to
        // (100.1,100.15) gives 0.25, which is above 0.2 and so counts as a move.
        Vector2 tempPos = pos1-pos2;
        if (Mathf.Abs(tempPos.x) + Mathf.Abs(tempPos.y) > 0.2f) {
            return true;
        }
        return false;
    }

    private void CalculateInputRect()
    {
        // Example on a 1280×720 screen: relative (0.5, 0, 0.5, 1) becomes x 640, y 0, width 640,
        // height 720. A width of zero or less leaves m_InputRegion unchanged.
        if (m_RelativeInputRegion.width > 0f)
        {
            m_InputRegion.x = m_RelativeInputRegion.x * m_ScreenWidth;
            m_InputRegion.y = m_RelativeInputRegion.y * m_ScreenHeight;
            m_InputRegion.width = m_RelativeInputRegion.width * m_ScreenWidth;
            m_InputRegion.height = m_RelativeInputRegion.height * m_ScreenHeight;
        }
    }

    public void SetInputRect(Rect rect)
    {
        // Takes pixel coordinates directly and overrides whatever CalculateInputRect produced.
        m_InputRegion.x = rect.x;
        m_InputRegion.y = rect.y;
        m_InputRegion.width = rect.width;
        m_InputRegion.height = rect.height;
    }
}
