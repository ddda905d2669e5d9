/*
 * Orbits a camera around m_DescModelRoot to show one model at a time, optionally rendering into a
 * RenderTexture that it creates, resizes and destroys itself. The view is a vector of pan angle,
 * tilt angle and distance. Touch handling writes only the target m_DestViewVar, and Update moves
 * m_ViewVar toward it by at most m_ViewSpeedLimit per second per component, then places the camera
 * with CalculateView. ProcessTouchInputs passes touches to a WindowTouchEventProcessor and runs a
 * state machine: 0 waits for pointers, 1 pans and tilts with one pointer and applies CustomValue
 * zoom steps, and 2 zooms with a two-pointer pinch. EnableEvent resets the view and gesture state;
 * DisableEvent also hides the model.
 */
using System.Collections.Generic;
using UnityEngine;

public class DescCameraScript : MonoBehaviour
{
    /// <summary>
    /// -1 means no size has been set, so Awake creates no texture until SetRTSize has supplied a
    /// positive size.
    /// </summary>
    int m_SizeX = -1;

    int m_SizeY = -1;

    //當UseRT被呼叫時設定
    [HideInInspector]
    public RenderTexture m_RT;

    //不管是否使用UseRT都要
    public Vector3 m_Center_Near = new Vector3(0.0f, 0.0f, 0.0f);
    //不管是否使用UseRT都要
    public Vector3 m_Center_Far = new Vector3(0.0f, 0.0f, 0.0f);

    /// <summary>
    /// Parent for the shown model; its world position is also the base of the point the camera
    /// looks at.
    /// </summary>
    public GameObject m_DescModelRoot;

    WindowTouchEventProcessor m_TouchEventProcessor;

    Camera m_Camera;

    //遮照前可透視物件的命中
    [HideInInspector]
    public Ray m_ClickRay;
    [HideInInspector]
    public bool m_bHasClickRay;

    /// <summary>
    /// The previous model is not destroyed: it is moved back under this camera and deactivated.
    /// </summary>
    GameObject m_CurrentObj;

    /// <summary>
    /// x is the pan angle in radians, kept in [0, 2π) by Update; y is the tilt angle in radians; z
    /// is the distance from the look-at point.
    /// </summary>
    Vector3 m_ViewVar;
    /// <summary>
    /// Lower (x) and upper (y) bounds, applied to the target tilt and target distance through
    /// ClampValue.
    /// </summary>
    public Vector2 m_TiltLimit = new Vector2(-0.3f, 1.4279966f);
    public Vector2 m_DistanceLimit = new Vector2(1.3f, 10.0f);
    public Vector3 m_DefaultViewVar = new Vector3(0.0f, 0.5f, 5.0f);

    Vector3 m_TempSpeedLimit;
    /// <summary>
    /// Largest change per second for pan, tilt and distance; Update multiplies it by Time.deltaTime
    /// to get m_TempSpeedLimit.
    /// </summary>
    public Vector3 m_ViewSpeedLimit = new Vector3(1.0f, 0.5f, 1.0f);
    public float m_SSRotateSpeed = 1.0f;

    /// <summary>
    /// Two pointer slots. An ID of int.MinValue marks an empty slot, and each position is the
    /// reference for the next pan or pinch delta.
    /// </summary>
    int[] m_PointerID = { int.MinValue, int.MinValue };
    Vector2[] m_PointerPos = { Vector2.zero, Vector2.zero };
    /// <summary>
    /// -1 means no pointer is held, 0 or 1 means that slot holds the single active pointer, and 2
    /// means both slots are filled.
    /// </summary>
    int m_PointStat = -1;
    /// <summary>
    /// Previous distance between the two pinch pointers, or -1 when no pinch is active.
    /// </summary>
    float m_PointerDistance = -1.0f;

    Vector3 m_DestViewVar;

    /// <summary>
    /// Pan and tilt steps are x × delta / (distance × y + z), so a y of 0 makes the step
    /// independent of distance. For distance, y is added to both pinch spreads in ZoomCamera.
    /// </summary>
    public Vector3 m_PanModifyVars = new Vector3(0.001f, 0.0f, 1.0f);
    public Vector3 m_TiltModifyVars = new Vector3(0.0005f, 0.0f, 1.0f);
    public Vector2 m_DistanceModifyVars = new Vector2(0.01f, 100.0f);

    /// <summary>
    /// 0 means idle, 1 means single-pointer pan, and 2 means two-pointer pinch; ProcessTouchInputs
    /// picks the handler from this value.
    /// </summary>
    int m_SubState;
    Rect m_TouchRect = new Rect();

    /// <summary>
    /// Read by Awake and SetRTSize to choose between rendering to m_RT and rendering to the screen.
    /// </summary>
    [HideInInspector]
    public bool m_UseRT = true;

    /// <summary>
    /// 初始化
    /// </summary>
    private void Awake()
    {
        if (m_Camera == null)
        {
            m_Camera = GetComponent<Camera>();
        }

        // A texture is created here only if a positive size was set before Awake ran and no
        // texture exists yet.
        if (m_RT == null && m_SizeX > 0 && m_SizeY > 0 && m_UseRT)
        {
            m_RT = new RenderTexture(m_SizeX, m_SizeY, 24, RenderTextureFormat.ARGB32);
        }

        if (m_RT != null && m_UseRT)
        {
            GetComponent<Camera>().targetTexture = m_RT;
        }
        else if (m_UseRT == false)
        {
            GetComponent<Camera>().targetTexture = null;
        }

        if (m_TouchEventProcessor == null)
        {
            m_TouchEventProcessor = GetComponent<WindowTouchEventProcessor>();
        }

        // Current and target views start equal, so Update does not animate on the first frame.
        m_ViewVar = m_DefaultViewVar;
        m_DestViewVar = m_ViewVar;
    }

    /// <summary>
    /// 設定該相機是否要切割成RenderTexture
    /// </summary>
    /// <param name="bUseRT">true為使用RT，false為不使用RT</param>
    public void SetUseRT(bool bUseRT)
    {
        // Only the clear flags change here; targetTexture follows the new setting on the next
        // SetRTSize call.
        m_UseRT = bUseRT;

        if (m_UseRT)
        {
            // Rendering to the texture clears only depth. Without the texture nothing is cleared,
            // so this camera draws over whatever earlier cameras rendered.
            GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
        }
        else
        {
            GetComponent<Camera>().clearFlags = CameraClearFlags.Nothing;
        }
    }

    /// <summary>
    /// 設定好RenderTexture該如何輸出
    /// </summary>
    /// <param name="sizex">RenderTexture的長</param>
    /// <param name="sizey">RenderTexture的寬</param>
    public void SetRTSize(int sizex, int sizey)
    {
        Debug.Log("RTSize:" + sizex + "x" + sizey);
        if (m_RT != null)
        {
            // A new one is created below.
            DestroyImmediate(m_RT);
            m_RT = null;
        }

        m_SizeX = sizex;
        m_SizeY = sizey;

        // The texture is rebuilt at the new size only in RT mode; otherwise the size is just
        // stored and the camera targets the screen.
        if (m_UseRT)
        {
            m_RT = new RenderTexture(m_SizeX, m_SizeY, 24, RenderTextureFormat.ARGB32);
            GetComponent<Camera>().targetTexture = m_RT;
        }
        else
        {
            GetComponent<Camera>().targetTexture = null;
        }
    }

    /// <summary>
    /// 解構
    /// </summary>
    private void OnDestroy()
    {
        if (m_RT != null)
        {
            DestroyImmediate(m_RT);
            m_RT = null;
        }
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Moves toward the target with each component clamped. For example, with a pan limit of
        // 1.0 and deltaTime 0.02, the pan angle changes by at most 0.02 rad this frame.
        Vector3 diff = m_DestViewVar - m_ViewVar;
        m_TempSpeedLimit = m_ViewSpeedLimit * Time.deltaTime;

        ClampVector(ref diff, ref m_TempSpeedLimit);

        m_ViewVar += diff;
        // When the current pan angle wraps into [0, 2π), the target is shifted by the same
        // multiple of 2π, so the remaining distance is unchanged and the view does not spin back.
        m_DestViewVar.x += AdjustAngleRange(ref m_ViewVar.x);

        CalculateView();
    }

    /// <summary>
    /// 將要被顯示的模型更換新的
    /// </summary>
    /// <param name="prefabobj">要顯示的模型物件</param>
    public void SetGameObject(GameObject prefabobj)
    {
        if (m_CurrentObj != null)
        {
            m_CurrentObj.transform.SetParent(this.transform);
            m_CurrentObj.SetActive(false);
        }
        m_CurrentObj = prefabobj;
        // The new model is placed at the root's origin with no local rotation; prefabobj is
        // dereferenced, so it must not be null.
        m_CurrentObj.transform.SetParent(m_DescModelRoot.transform);
        m_CurrentObj.SetActive(true);
        m_CurrentObj.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        m_CurrentObj.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// 移除模型
    /// </summary>
    private void RemoveObject()
    {
        if (m_CurrentObj != null)
        {
            m_CurrentObj.transform.SetParent(this.transform);
            m_CurrentObj.SetActive(false);
        }
        m_CurrentObj = null;
    }

    /// <summary>
    /// 開啟觸控功能，且修正可視角的相關變數
    /// </summary>
    public void EnableEvent()
    {
        // Setting both view vectors jumps the camera straight to the default view, with no easing.
        m_ViewVar = m_DefaultViewVar;
        m_DestViewVar = m_ViewVar;
        m_SubState = 0;
        m_PointStat = -1;
        m_bHasClickRay = false;
        m_TouchEventProcessor.ClearEvent();
    }

    /// <summary>
    /// 關閉觸控功能
    /// </summary>
    public void DisableEvent()
    {
        // The model is detached, so nothing is shown until SetGameObject is called again.
        RemoveObject();
        m_SubState = 0;
        m_PointStat = -1;
        m_bHasClickRay = false;
        m_TouchEventProcessor.ClearEvent();
    }

    /// <summary>
    /// 處理觸控輸入的部分
    /// </summary>
    /// <param name="touchs">本幀的觸控輸入</param>
    public void ProcessTouchInputs(Touch[] touchs)
    {
        // Cleared first so a ray from an earlier frame is never reported, even when the method
        // returns early for an inactive object.
        m_bHasClickRay = false;
        if (!gameObject.activeSelf)
        {
            return;
        }
        if (m_Camera == null)
        {
            m_Camera = GetComponent<Camera>();
        }

        //處理觸控事件
        m_TouchEventProcessor.UpdatePointers(touchs);

        // Only the first click in the dictionary's enumeration produces a ray, cast through that
        // screen point at depth 1.
        foreach (KeyValuePair<int, MyTouchEvent> item in m_TouchEventProcessor.m_PointEvents)
        {
            if (item.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK)
            {
                m_bHasClickRay = true;
                m_ClickRay = m_Camera.ScreenPointToRay(new Vector3(item.Value.Position.x, item.Value.Position.y, 1.0f));
                break;
            }
        }

        int stat = 0;
        if (m_SubState == 0)
        {   //尚未觸發縮放或是平移狀態
            stat = ProcessPointer_1(ref m_TouchEventProcessor.m_PointEvents);
        }
        else
        {   //目前處於縮放或是平移狀態
            stat = ProcessPointer_2(ref m_TouchEventProcessor.m_PointEvents);
        }

        // Dead pointers are removed only after the handlers above have read their UP or CLICK
        // events.
        m_TouchEventProcessor.ClearDeadPoint();//把失效的點移除

        // A return of 2 means the gesture ended and no new pointer took over, so the remaining
        // events are discarded.
        if (stat == 2)
        {   //當1與2之間有產生轉移時
            m_TouchEventProcessor.ClearEvent();
        }
    }

    /// <summary>
    /// 將值限制在-limitVec~limitVec之間
    /// </summary>
    /// <param name="destvec">目標值</param>
    /// <param name="limitvector">限制的範圍</param>
    private void ClampVector(ref Vector3 destvec, ref Vector3 limitvector)
    {     //限制值不能超過某個範圍
        // Symmetric clamp: a limit of (0.02, 0.01, 0.02) turns a diff of (0.5, -0.005, -1) into
        // (0.02, -0.005, -0.02).
        destvec.x = destvec.x < -limitvector.x ? -limitvector.x : destvec.x > limitvector.x ? limitvector.x : destvec.x;
        destvec.y = destvec.y < -limitvector.y ? -limitvector.y : destvec.y > limitvector.y ? limitvector.y : destvec.y;
        destvec.z = destvec.z < -limitvector.z ? -limitvector.z : destvec.z > limitvector.z ? limitvector.z : destvec.z;
    }

    /// <summary>
    /// 將目標值限制在某個範圍內
    /// </summary>
    /// <param name="dest">目標值</param>
    /// <param name="LimitValue">範圍值</param>
    private void ClampValue(ref float dest, ref Vector2 LimitValue)
    {
        dest = dest < LimitValue.x ? LimitValue.x : dest > LimitValue.y ? LimitValue.y : dest;
    }

    /// <summary>
    /// 串流1的輸入值
    /// </summary>
    /// <param name="pointEvents">有哪些觸控事件</param>
    /// <returns>若回傳0，表該時無輸入產生；若回傳1，表串流1有發生</returns>
    private int ProcessPointer_1(ref System.Collections.Generic.Dictionary<int, MyTouchEvent> pointEvents)
    {
        // The target is pinned to the current view so no easing continues while no gesture is
        // active.
        m_DestViewVar = m_ViewVar;
        foreach (KeyValuePair<int, MyTouchEvent> item in pointEvents)
        {
            if (item.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_DOWN || item.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE)
            {   //求出新的額外記憶體，將座標額外記錄，然後再進行
                // The first DOWN or MOVE pointer fills slot 0 and the next fills the other slot;
                // once both are taken, further pointers are ignored.
                if (m_PointStat == -1)
                {
                    m_PointerID[0] = item.Key;
                    m_PointerPos[0] = item.Value.Position;
                    m_PointStat = 0;
                }
                else if (m_PointStat == 0 || m_PointStat == 1)
                {
                    // 1 - m_PointStat picks the free slot: with slot 0 held (state 0) slot 1 is
                    // filled, and with slot 1 held (state 1) slot 0 is filled.
                    m_PointerID[1 - m_PointStat] = item.Key;
                    m_PointerPos[1 - m_PointStat] = item.Value.Position;
                    m_PointStat = 2;
                }
            }
        }

        // Two pointers start a pinch, using their current distance as the reference; one pointer
        // starts panning.
        if (m_PointStat == 2)
        {
            m_SubState = 2;
            m_PointerDistance = Vector2.Distance(m_PointerPos[0], m_PointerPos[1]);
            return 1;
        }
        else if (m_PointStat >= 0)
        {
            m_SubState = 1;
            m_PointerDistance = -1.0f;
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// 串流2.1的輸入值
    /// </summary>
    /// <param name="pointEvents">有哪些觸控事件</param>
    /// <returns>若回傳1，表串流2.1有發生</returns>
    private int ProcessPointer_2_Sub1(ref System.Collections.Generic.Dictionary<int, MyTouchEvent> pointEvents)
    {
        Vector2 refPos = pointEvents[m_PointerID[m_PointStat]].Position;//如果在方法開始判定按下之後就改變m_PointStat的話，那算會出問題，要先將Stat值放進來
        foreach (KeyValuePair<int, MyTouchEvent> item in pointEvents)
        {
            if (item.Key != m_PointerID[m_PointStat])
            {
                // Any other pointer going DOWN switches to pinch. The held pointer's slot is
                // refreshed with refPos so the pinch starts from both fingers' current positions.
                if (item.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_DOWN)
                { //若有第二指按下，則進入串流2.2
                    m_PointerID[1 - m_PointStat] = item.Key;
                    m_PointerPos[1 - m_PointStat] = item.Value.Position;
                    m_DestViewVar = m_ViewVar;

                    m_PointerPos[m_PointStat] = refPos;

                    m_PointStat = 2;
                    m_SubState = 2;
                    m_PointerDistance = Vector2.Distance(m_PointerPos[0], m_PointerPos[1]);
                    return 1;
                }
            }
        }

        // Only a MOVE of the tracked pointer pans. A positive CustomValue multiplies the target
        // distance by 0.9 (closer), and a negative one multiplies it by 1.1 (farther).
        if (pointEvents[m_PointerID[m_PointStat]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE)
        {
            //執行相機平移 
            PanCamera(refPos);

            if (pointEvents[m_PointerID[m_PointStat]].CustomValue > 0)
            {
                ZoomCamera2(0.9f);
            }
            else if (pointEvents[m_PointerID[m_PointStat]].CustomValue < 0)
            {
                ZoomCamera2(1.1f);
            }
        }

        return 1;
    }

    /// <summary>
    /// 串流2的輸入值
    /// </summary>
    /// <param name="pointEvents">有哪些觸控事件</param>
    /// <returns>若回傳2，表已回到串流1且無輸入；若回傳1，表有輸入被處理；若回傳0，表縮放處理完成或無對應狀態</returns>
    private int ProcessPointer_2(ref System.Collections.Generic.Dictionary<int, MyTouchEvent> pointEvents)
    {
        if (m_SubState == 1)
        {   //串流2.1
            // When the single pointer lifts, the state resets and ProcessPointer_1 runs again in
            // the same frame, so a pointer that is already down can start the next gesture at
            // once.
            if (pointEvents[m_PointerID[m_PointStat]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_UP || pointEvents[m_PointerID[m_PointStat]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK)
            {   //當2.1監聽的點消失
                m_PointerID[m_PointStat] = int.MinValue;
                m_SubState = 0;
                m_PointStat = -1;
                m_PointerDistance = -1.0f;
                m_DestViewVar = m_ViewVar;
                int stat = ProcessPointer_1(ref pointEvents);
                if (stat == 0)
                {
                    return 2;
                }
                return 1;
            }
            return ProcessPointer_2_Sub1(ref pointEvents);
        }
        else if (m_SubState == 2)
        {   //串流2.2
            // Each release is checked separately. If only point 1 lifts, m_PointStat is still 2,
            // so point 0 becomes the panning pointer. If both lift in one frame, point 0's branch
            // sets m_PointStat to 1 first and point 1's branch then returns to idle.
            if (pointEvents[m_PointerID[0]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_UP || pointEvents[m_PointerID[0]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK)
            {   //當2.2監聽的點0消失
                m_PointerID[0] = int.MinValue;
                m_PointerDistance = -1.0f;
                m_DestViewVar = m_ViewVar;
                m_SubState = 1;
                m_PointStat = 1;
            }

            if (pointEvents[m_PointerID[1]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_UP || pointEvents[m_PointerID[1]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK)
            {   //當2.2監聽的點1消失
                m_PointerID[1] = int.MinValue;
                m_PointerDistance = -1.0f;
                m_DestViewVar = m_ViewVar;
                if (m_PointStat == 1)
                {   //如果點0原本處於活動狀態，則當點1消失後，直接回到狀態1
                    m_SubState = 0;
                    m_PointStat = -1;
                }
                else
                {   //如果點0原本處於非活動狀態，則使點0進入活動狀態
                    m_SubState = 1;
                    m_PointStat = 0;
                }
            }

            if (m_SubState == 0)
            {   //轉到狀態一
                int stat = ProcessPointer_1(ref pointEvents);
                if (stat == 0)
                {
                    return 2;
                }
                return 1;
            }
            else if (m_SubState == 1)
            {   //轉到狀態2.1
                return ProcessPointer_2_Sub1(ref pointEvents);
            }

            // Pinch zoom runs if either pointer moved, and both current positions are read even
            // when only one of them changed.
            if (pointEvents[m_PointerID[0]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE || pointEvents[m_PointerID[1]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE)
            {   //當兩個點都為活動狀態時
                Vector2 pos0 = pointEvents[m_PointerID[0]].Position;
                Vector2 pos1 = pointEvents[m_PointerID[1]].Position;

                //縮放
                ZoomCamera(pos0, pos1);
            }
        }

        return 0;
    }

    /// <summary>
    /// 設定觸控的部分
    /// </summary>
    /// <param name="rect">哪個範圍內要偵測觸控</param>
    public void SetInputRect(Rect rect)
    {
        // Kept for normalising pan deltas in PanCamera; a zero width or height there gives
        // infinite or NaN deltas.
        m_TouchRect.x = rect.x;
        m_TouchRect.y = rect.y;
        m_TouchRect.width = rect.width;
        m_TouchRect.height = rect.height;

        // Looked up here as well as in Awake, in case Awake has not run yet.
        if (m_TouchEventProcessor == null)
        {
            m_TouchEventProcessor = GetComponent<WindowTouchEventProcessor>();
        }
        m_TouchEventProcessor.SetInputRect(rect);
    }

    /// <summary>
    /// 計算出相機該放在哪個位置
    /// </summary>
    private void CalculateView()
    {
        // Converts to Cartesian with x as the angle around the vertical axis, y as the elevation
        // and z as the radius; for example, a view of (0, 0, 5) puts the camera 5 units along +X
        // from the look-at point.
        Vector3 CamPos = new Vector3(m_ViewVar.z * Mathf.Cos(m_ViewVar.y) * Mathf.Cos(m_ViewVar.x), m_ViewVar.z * Mathf.Sin(m_ViewVar.y), m_ViewVar.z * Mathf.Cos(m_ViewVar.y) * Mathf.Sin(m_ViewVar.x));
        // 0 at the minimum distance and 1 at the maximum, so m_Center_Near's weight fades from
        // full to none as the camera moves out, while m_Center_Far always applies.
        float Distance01 = (m_ViewVar.z - m_DistanceLimit.x) / (m_DistanceLimit.y - m_DistanceLimit.x);
        
        //配合RT與模型是否有在視野內做出簡單的視野修正
        Vector3 refcenter = m_Center_Near * (1.0f - Distance01) + m_Center_Far + m_DescModelRoot.transform.position;

        transform.position = refcenter + CamPos;
        transform.LookAt(refcenter, new Vector3(0, 1, 0));
    }

    /// <summary>
    /// 將角度重新校正回0~2π之間
    /// </summary>
    /// <param name="destangle">校正的角度值</param>
    /// <returns>回傳校正後與原本值的差量，用於當角度超過或小於0~2π時，讓視野不會突然的跳動</returns>
    private float AdjustAngleRange(ref float destangle)
    {
        if (destangle < 2 * Mathf.PI && destangle >= 0)
        {
            return 0.0f;
        }
        // Example: 7.0 rad gives Floor(7.0 / 6.283) = 1, so the angle becomes about 0.717 and -2π
        // is returned. -1.0 gives Floor = -1, so the angle becomes about 5.283 and +2π is
        // returned.
        float diff = Mathf.Floor(destangle / (2 * Mathf.PI));
        diff *= 2 * Mathf.PI;
        destangle -= diff;
        return -diff;
    }

    /// <summary>
    /// 將角度校正到refangle的前後π區間
    /// </summary>
    /// <param name="destangle">要校正的目標值</param>
    /// <param name="refangle">校正用的基準值</param>
    private void AdjustAngleToNearst(ref float destangle, float refangle)
    {
        // Shifts by whole turns into (refangle - π, refangle + π]; for example, 6.0 with a
        // reference of 0 becomes about -0.283.
        while (destangle > refangle + Mathf.PI)
        {
            destangle -= 2 * Mathf.PI;
        }
        while (destangle <= refangle - Mathf.PI)
        {
            destangle += 2 * Mathf.PI;
        }
    }

    /// <summary>
    /// 以縮放手勢計算出修正值
    /// </summary>
    /// <param name="pos0">第一個觸控位置</param>
    /// <param name="pos1">第二個觸控位置</param>
    private void ZoomCamera(Vector2 pos0, Vector2 pos1)
    {
        float refDist = Vector2.Distance(pos0, pos1);

        // Ratio of the previous spread to the new one, each offset by m_DistanceModifyVars.y. With
        // an offset of 100, fingers moving apart from 200 to 300 px give 300 / 400 = 0.75, so the
        // distance shrinks to three quarters.
        float modify = (m_PointerDistance + m_DistanceModifyVars.y) / (refDist + m_DistanceModifyVars.y);
        // The new positions and spread become the reference for the next frame's ratio.
        m_PointerPos[0] = pos0;
        m_PointerPos[1] = pos1;
        m_PointerDistance = refDist;

        m_DestViewVar.z *= modify;
        ClampValue(ref m_DestViewVar.z, ref m_DistanceLimit);
    }

    /// <summary>
    /// 以滑動滑鼠滾輪的方向計算出縮放比率
    /// </summary>
    /// <param name="ratio">縮放比率</param>
    private void ZoomCamera2(float ratio)
    {
        m_DestViewVar.z *= ratio;
        ClampValue(ref m_DestViewVar.z, ref m_DistanceLimit);
    }

    /// <summary>
    /// 依輸入位置算出修正視野值
    /// </summary>
    /// <param name="newpos">觸控位置</param>
    private void PanCamera(Vector2 newpos)
    {
        // Delta from the active pointer's last position, measured as a fraction of the touch rect;
        // dragging 100 px left across a 1000 px-wide rect gives diff.x = 0.1.
        Vector2 diff = m_PointerPos[m_PointStat] - newpos;
        
        //依觸控範圍做計算
        diff.x /= m_TouchRect.width;
        diff.y /= m_TouchRect.height;

        m_PointerPos[m_PointStat] = newpos;
        // With the default m_PanModifyVars of (0.001, 0, 1), that 0.1 drag becomes 0.1 × 0.001 / 1
        // = 0.0001 rad of pan.
        Vector2 refdelta = new Vector2(diff.x * m_PanModifyVars.x / (m_ViewVar.z * m_PanModifyVars.y + m_PanModifyVars.z), diff.y * m_TiltModifyVars.x / (m_ViewVar.z * m_TiltModifyVars.y + m_TiltModifyVars.z));
        
        // Pan is unbounded here and is wrapped later by Update; only tilt is clamped below.
        m_DestViewVar.x += refdelta.x;
        m_DestViewVar.y += refdelta.y;
        
        //將上下的角度值固定在最大值與最小值
        ClampValue(ref m_DestViewVar.y, ref m_TiltLimit);
    }
}
