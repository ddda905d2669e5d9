/*
 * Orbits a camera around m_CenterModelRoot using a view vector of pan angle, tilt angle and
 * distance, kept as a current value and a destination. Touch batches passed to ProcessTouchInputs
 * drive a small state machine: one finger either turns the view or, after a hold, shifts it
 * sideways on screen, and two fingers zoom; all of them move only the destination. Update eases
 * the current values toward the destination at capped speeds and wraps the pan angle.
 * CalculateView then places the camera and applies the sideways shift, which also narrows the tilt
 * limits.
 */
using System.Collections.Generic;
using UnityEngine;

public class CenterCamScript : MonoBehaviour
{
   
	
    public GameObject m_CenterModelRoot = null;
    public CenterObjCloseButton m_CenterObjCloseButton = null;

    //Target Position Related Variables
    public Vector3 m_Center_Near = new Vector3(0.0f, 0.0f, 0.0f);//when zoom in/out, the near/far will lerp slightly
    /// <summary>
    /// The *_Current copies are what the runtime math reads; the matching public fields only feed
    /// SetDefualtViewVars.
    /// </summary>
    [HideInInspector]
    public Vector3 m_Center_Near_Current = new Vector3(0.0f, 0.0f, 0.0f);//current
    public Vector3 m_Center_Far = new Vector3(0.0f, 0.0f, 0.0f);
    [HideInInspector]
    public Vector3 m_Center_Far_Current = new Vector3(0.0f, 0.0f, 0.0f);


    // Tilt Angle Related Variables
    public Vector2 m_TiltLimitDefault = new Vector2(-0.3f /*bottom view*/, 1.4279966f /*top view*/);
    [HideInInspector]
    public Vector2 m_TiltLimitDefault_Current = new Vector2(-0.3f /*bottom view*/, 1.4279966f /*top view*/);
    /// <summary>
    /// Tilt range actually enforced, in radians, with x the lowest tilt and y the highest;
    /// GetCamMoveDis recomputes it every frame from m_TiltLimitDefault_Current, and PanCamera
    /// clamps to it.
    /// </summary>
    private Vector2 m_TiltLimit_Current = new Vector2(-0.3f /*bottom view*/, 1.4279966f /*top view*/); //should in between tilt limit default and the swapped tilt limit
    public Vector2 m_TiltTopButtomMin = new Vector2(0.0f, -0.3f); //the minimized range of the x, y; X is for top y is for buttom
    [HideInInspector]
    public Vector2 m_TiltTopButtomMin_Current = new Vector2(0.0f, -0.3f);
    /// <summary>
    /// Screen-shift bounds as fractions of the visible extent at the camera's distance: x and y
    /// bound the horizontal shift, z and w the vertical one.
    /// </summary>
    public Vector4 m_ScreenMoveAreaDefault = new Vector4(-0.45f, 0.45f, -0.45f, 0.45f);
    [HideInInspector]
    public Vector4 m_ScreenMoveArea_Current = new Vector4(-0.45f, 0.45f, -0.45f, 0.45f);
    /// <summary>
    /// Distance range; zoom clamps to it, and CalculateView uses it to weight
    /// m_Center_Near_Current.
    /// </summary>
    public Vector2 m_DistanceLimit = new Vector2(17.3f, 40.0f);
    [HideInInspector]
    public Vector2 m_DistanceLimit_Current = new Vector2(17.3f, 40.0f);
    public Vector3 m_DefaultViewVar = new Vector3(0.0f, 0.5f, 19f);//Phone Default Value
    public Vector3 m_DefualtViewVar_Alt = new Vector3(0.0f, 0.5f, 19f); //Tablet Default Value
    [HideInInspector]
    public Vector3 m_DefaultViewVar_Current = new Vector3(0.0f, 0.5f, 19f);
    private bool m_bTransit = false;

    /// <summary>
    /// Per-second caps on how fast pan, tilt and distance approach the destination; e.g. a distance
    /// gap of 10 at 40 per second and a 0.016 s frame closes only 0.64 this frame.
    /// </summary>
    public Vector3 m_ViewSpeedLimit = new Vector3(5.0f, 2.0f, 40.0f); //all valid view speed limit

    //Variables related to button event
    private int[] m_PointerID = new int[2] { int.MinValue, int.MinValue };
    /// <summary>
    /// Last known screen positions of the tracked pointers; int.MinValue in m_PointerID marks an
    /// empty slot.
    /// </summary>
    private Vector2[] m_PointerPos = new Vector2[2] { Vector2.zero, Vector2.zero };
    private int m_PointStat = -1;//0_1, only first pointer occupied. 1->second pointer occupied 2->all occupied
    private float m_PointerDistance = -1.0f;
    /// <summary>
    /// 0 idle, 1 one-finger pan or shift, 2 two-finger zoom; selects the branch ProcessTouchInputs
    /// takes.
    /// </summary>
    private int m_SubState = 0;

    /// <summary>
    /// Pan and tilt gains are x / (distance * y + z); with y at 0 and z at 1 the gain is simply x,
    /// which SetSpeedVar replaces.
    /// </summary>
    private Vector3 m_PanModifyVars = new Vector3(3.14f, 0.0f, 1.0f);
    private Vector3 m_TiltModifyVars = new Vector3(2.0f, 0.0f, 1.0f);
    /// <summary>
    /// y is the damping added to both finger spreads in ZoomCamera; SetSpeedVar overwrites it with
    /// a value in pixels.
    /// </summary>
    private Vector2 m_DistanceModifyVars = new Vector2(0.01f, 30.0f);
    public Vector2 m_PanModifyVarRange = new Vector2(2.0f, 4.0f);
    public Vector2 m_TiltModifyVarRange = new Vector2(1.2f, 3.0f);
    /// <summary>
    /// Lerped by SetSpeedVar from speed 0 to 1; the distance range falls as speed rises, because
    /// less damping zooms faster.
    /// </summary>
    public Vector2 m_DistanceModifyVarsRange = new Vector2(0.4f, 0.0001f);
    private float m_ScreenAvgSize = -1.0f;

    Camera m_camera;

    Vector3 m_ViewVar;//Store current viewing position variables (r, tilt, pan)
    Vector3 m_TempSpeedLimit;//Temp variable to process viewing speed

    Vector3 m_DestViewVar; // Store destination viewing position variables
    Vector2 m_pointerDownPos = Vector2.zero;
    /// <summary>
    /// Accumulated screen shift in pixels, which CalculateView turns into a sideways camera offset;
    /// m_oldDownPos holds its value from when the current hold-drag began.
    /// </summary>
    Vector2 m_pointerDownDis = Vector2.zero;
    Vector2 m_oldDownPos = Vector2.zero;
    /// <summary>
    /// Nonzero while a fresh touch is being timed to tell a quick swipe from a hold.
    /// </summary>
    float m_pointerDownTime = 0.0f;
    /// <summary>
    /// Horizontal pixels that, travelled within m_transitTime, make a touch a swipe that pans; a
    /// touch that waits longer becomes a hold-drag that shifts the view.
    /// </summary>
    public float m_transitMoveDis = 5.0f;
    public float m_transitTime = 0.3f;


    void Awake()
    {
        m_ViewVar = m_DefaultViewVar_Current;
        // Current and destination start equal, so the camera begins at rest.
        m_DestViewVar = m_ViewVar;
        m_camera = GetComponent<Camera>();
    }
    void OnDestroy()
    {
    }
    // Use this for initialization
    void Start()
    {
    }

    public void SetCloseButtonAction(UnityEngine.Events.UnityAction action)
    {
        if (m_CenterObjCloseButton != null)
        {
            m_CenterObjCloseButton.SetOnClick(action);
        }
    }

    void OnEnable()
    {
        // Clears the sideways shift and any hold timing, so the camera re-centres on the model
        // each time the component is enabled.
        m_oldDownPos = Vector2.zero;
        m_pointerDownPos = Vector2.zero;
        m_pointerDownDis = Vector2.zero;
        m_pointerDownTime = 0.0f;
        m_bTransit = false;
    }


    // Update is called once per frame
    void Update()
    {
        // Each component moves by the remaining difference clamped to ±speed limit * deltaTime, so
        // large jumps ease in at a steady rate.
        Vector3 tempvec = m_DestViewVar - m_ViewVar;
        m_TempSpeedLimit = m_ViewSpeedLimit * Time.deltaTime;
        ClampVector(ref tempvec, ref m_TempSpeedLimit);
        m_ViewVar += tempvec;
        // AdjustAngleRange wraps the current pan into [0, 2π) and returns the shift it applied;
        // adding that shift to the destination keeps the remaining gap unchanged. E.g. a current
        // pan of 7.0 becomes about 0.717, and the destination drops by about 6.283.
        m_DestViewVar.x += AdjustAngleRange(ref m_ViewVar.x);

        CalculateView();
    }

    public void EnableEvent()
    {
        // Jumps straight to the default view and clears touch tracking; call SetCustomViewVars or
        // SetDefualtViewVars first if their default view should apply here.
        m_ViewVar = m_DefaultViewVar_Current;
        m_DestViewVar = m_ViewVar;
        m_SubState = 0;
        m_PointStat = -1;
        if (m_CenterObjCloseButton != null)
        {
            m_CenterObjCloseButton.SetButtonVis(true);
        }
    }
    public void DisableEvent()
    {
        m_SubState = 0;
        m_PointStat = -1;
        if (m_CenterObjCloseButton != null)
        {
            m_CenterObjCloseButton.SetButtonVis(false);
        }
    }

    /// <summary>
    /// Takes one batch of pointer events keyed by pointer id; the idle state scans for new fingers,
    /// and any other state updates the active gesture. Both paths return false.
    /// </summary>
    public bool ProcessTouchInputs(ref Dictionary<int, MyTouchEvent> pointEvents)
    {
        int eventstat = 0;
        if (m_SubState == 0)
        {
            eventstat = ProcessPointer_1(ref pointEvents);
        }
        else
        {
            eventstat = ProcessPointer_2(ref pointEvents);
        }
        if (eventstat == 2) return false;
        return false;

    }

    private void ClampVector(ref Vector3 destvec, ref Vector3 limitvector)
    {
        // Clamps each component symmetrically to ±limit, which requires non-negative limits.
        destvec.x = destvec.x < -limitvector.x ? -limitvector.x : destvec.x > limitvector.x ? limitvector.x : destvec.x;
        destvec.y = destvec.y < -limitvector.y ? -limitvector.y : destvec.y > limitvector.y ? limitvector.y : destvec.y;
        destvec.z = destvec.z < -limitvector.z ? -limitvector.z : destvec.z > limitvector.z ? limitvector.z : destvec.z;
    }

    private void ClampValue(ref float dest, ref Vector2 LimitValue)
    {
        dest = dest < LimitValue.x ? LimitValue.x : dest > LimitValue.y ? LimitValue.y : dest;
    }

    public void SetCustomViewVars(Vector2 tiltLimit, Vector2 tiltTopButtomMin, Vector4 screenMoveArea, Vector2 distanceLimit, Vector3 defaultView, Vector3 centerNear, Vector3 centerFar)
    {
        // Replaces every active limit and centre offset at once; the tilt limit in use is also
        // set, so it applies before GetCamMoveDis next recomputes it.
        m_TiltLimit_Current = tiltLimit;
        m_TiltLimitDefault_Current = tiltLimit;
        m_TiltTopButtomMin_Current = tiltTopButtomMin;
        m_ScreenMoveArea_Current = screenMoveArea;
        m_DistanceLimit_Current = distanceLimit;
        m_DefaultViewVar_Current = defaultView;
        m_Center_Near_Current = centerNear;
        m_Center_Far_Current = centerFar;
    }

    private Vector3 CalculateDefualtViewVar()
    {
        
        // Maps the Toolbox aspect ratio from 1.33333..1.77777 onto 0..1 and blends the two
        // defaults: 0 gives m_DefualtViewVar_Alt and 1 gives m_DefaultViewVar. E.g. a ratio of 1.5
        // gives about 0.375.
        float aspectlimit = (Singleton<Toolbox>.Instance.m_AspRatio - 1.33333f) / 0.444444f;
        aspectlimit = aspectlimit < 0.0f ? 0.0f : aspectlimit > 1.0f ? 1.0f : aspectlimit;
        return m_DefualtViewVar_Alt * (1.0f - aspectlimit) + m_DefaultViewVar * aspectlimit;
    }

    public void SetDefualtViewVars()
    {
        m_TiltLimit_Current = m_TiltLimitDefault;
        m_TiltLimitDefault_Current = m_TiltLimitDefault;
        m_TiltTopButtomMin_Current = m_TiltTopButtomMin;
        m_ScreenMoveArea_Current = m_ScreenMoveAreaDefault;
        m_DistanceLimit_Current = m_DistanceLimit;
        m_DefaultViewVar_Current = CalculateDefualtViewVar();
        m_Center_Far_Current = m_Center_Far;
        m_Center_Near_Current = m_Center_Near;
    }

    private int ProcessPointer_1(ref Dictionary<int, MyTouchEvent> pointEvents)
    {
        // Drops any pending motion, then gives pointers that went down or moved a free slot: the
        // first gets slot 0 and the next gets the other slot. Two pointers start a zoom with their
        // spread as the baseline, and one starts a pan; returns 1 if any pointer was taken, else
        // 0.
        m_DestViewVar = m_ViewVar;
        foreach (var item in pointEvents)
        {
            if (item.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_DOWN || item.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE)
            {
                if (item.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_DOWN)
                {
                    // A fresh press starts the swipe-or-hold timing that ProcessPointer_2_Sub1
                    // decides.
                    m_pointerDownTime = Time.time;
                    m_pointerDownPos = item.Value.Position;
                }

                if (m_PointStat == -1)
                {
                    m_PointerID[0] = item.Key;
                    m_PointerPos[0] = item.Value.Position;
                    m_PointStat = 0;
                }
                else if (m_PointStat == 0 || m_PointStat == 1)
                {
                    // 1 - m_PointStat picks the slot not yet used; PointStat 2 then ignores
                    // further pointers in this batch.
                    m_PointerID[1 - m_PointStat] = item.Key;
                    m_PointerPos[1 - m_PointStat] = item.Value.Position;
                    m_PointStat = 2;
                }
            }
        }
        if (m_PointStat == 2)
        {
            m_SubState = 2;
            m_PointerDistance = Vector2.Distance(m_PointerPos[0], m_PointerPos[1]);
            return 1;
        }

        if (m_PointStat >= 0)
        {
            m_SubState = 1;
            m_PointerDistance = -1.0f;
            return 1;
        }
        return 0;
    }

    private int ProcessPointer_2_Sub1(ref Dictionary<int, MyTouchEvent> pointEvents)
    {
        // Latest position of the tracked finger, passed to PanCamera as the new position.
        Vector2 oldPos = pointEvents[m_PointerID[m_PointStat]].Position;
        foreach (var item in pointEvents)
        {
            if (item.Key == m_PointerID[m_PointStat]) continue;

            // A second finger going down switches to zoom, keeping the first finger's latest
            // position so the spread baseline is current; a down time of 0 cancels hold timing.
            if (item.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_DOWN)
            {
                m_PointerID[1 - m_PointStat] = item.Key;
                m_PointerPos[1 - m_PointStat] = item.Value.Position;
                m_DestViewVar = m_ViewVar;
                m_PointerPos[m_PointStat] = oldPos;
                m_PointStat = 2;
                m_SubState = 2;
                m_PointerDistance = Vector2.Distance(m_PointerPos[0], m_PointerPos[1]);
                m_pointerDownTime = 0.0f;
                return 1;
            }
        }

        if (pointEvents[m_PointerID[m_PointStat]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE)
        {
            // Decision window: moving more than m_transitMoveDis pixels horizontally before
            // m_transitTime passes makes it a pan and stops timing, and reaching m_transitTime
            // first makes it a hold-drag from this point. E.g. with 5 px and 0.3 s, 10 px in 0.2 s
            // pans, while resting 0.4 s and then dragging shifts.
            if (m_pointerDownTime > 0.0f)
            {
                if (Time.time - m_pointerDownTime < m_transitTime)
                {
                    float movedis = pointEvents[m_PointerID[m_PointStat]].Position.x - m_pointerDownPos.x;
                    if (Mathf.Abs(movedis) > m_transitMoveDis || Mathf.Abs(movedis) > m_transitMoveDis)
                    {
                        m_pointerDownTime = 0.0f;
                        m_pointerDownPos = Vector2.zero;
                        // Commits the shift reached so far as the base for the next hold-drag.
                        m_oldDownPos = m_pointerDownDis ;
                        m_bTransit = false;
                    }
                }
                else
                {
                    m_bTransit = true;
                    m_pointerDownTime = 0.0f;
                    m_pointerDownPos = pointEvents[m_PointerID[m_PointStat]].Position;
                }
            }
            if (m_bTransit)
            {
                // The shift is the committed base plus the travel since the hold started, so
                // repeated hold-drags accumulate.
                m_pointerDownDis = m_oldDownPos + pointEvents[m_PointerID[m_PointStat]].Position - m_pointerDownPos;
            }
            else
            {
                PanCamera(oldPos);
            }
        }
        return 1;
    }

    private Vector2 GetCamMoveDis(Vector2 pointerDis, float deltaDis)
    {
        Vector2 movdis = Vector2.zero;
        float WHRatio = m_camera.aspect;
        // Converts pixels to world units at the given distance. HorzDis is the visible extent from
        // the vertical field of view, converted from degrees to radians, and VertDis is that times
        // the aspect. Each axis is scaled by its own extent and then clamped to the screen move
        // area.
        float newFOV = m_camera.fieldOfView * 0.5f * Mathf.Deg2Rad;
        float HorzDis = 2.0f * deltaDis * Mathf.Tan(newFOV);
        float VertDis = WHRatio * HorzDis;
        movdis.x = pointerDis.x * VertDis / Screen.width;
        movdis.y = pointerDis.y * HorzDis / Screen.height;
        movdis.x = Mathf.Clamp(movdis.x, VertDis * m_ScreenMoveArea_Current.x, VertDis * m_ScreenMoveArea_Current.y);
        movdis.y = Mathf.Clamp(movdis.y, HorzDis * m_ScreenMoveArea_Current.z, HorzDis * m_ScreenMoveArea_Current.w);

        // With the default ±0.45 area this ratio runs from -1 to 1, and only the lower tilt limit
        // moves. An upward shift raises it toward m_TiltTopButtomMin_Current.x: with defaults of
        // -0.3 and 0.0, a full shift lifts it to 0.0. A downward shift moves it by its gap to
        // m_TiltTopButtomMin_Current.y, which is zero at the defaults.
        float tiltRatio = movdis.y / (HorzDis * 0.45f);
        Vector2 tiltAdjustRange = new Vector2(0.0f, 0.0f);
        if (tiltRatio > 0.0f)
        {
            tiltAdjustRange = new Vector2(m_TiltTopButtomMin_Current.x - m_TiltLimitDefault_Current.x, 0.0f);
            m_TiltLimit_Current = m_TiltLimitDefault_Current + tiltRatio * tiltAdjustRange;
        }
        else
        {
            tiltAdjustRange = new Vector2(m_TiltLimitDefault_Current.x - m_TiltTopButtomMin_Current.y, 0.0f);
            m_TiltLimit_Current = m_TiltLimitDefault_Current + tiltRatio * tiltAdjustRange;
        }
        // CalculateView calls this every frame, so the destination tilt follows the narrowed range
        // even without touch input.
        ClampValue(ref m_DestViewVar.y, ref m_TiltLimit_Current);

        return movdis;
    }

    private int ProcessPointer_2(ref Dictionary<int, MyTouchEvent> pointEvents)
    { 
        // Returns 2 when the gesture ended with no finger left, 1 while one finger continues, and
        // 0 after a zoom frame.
        if (m_SubState == 1)//Process Pan
        {
            // A tracked pointer that is missing or lifted ends the pan; the batch is rescanned at
            // once, so a finger that went down in it takes over without waiting a frame.
            if (!pointEvents.ContainsKey(m_PointerID[m_PointStat]))
            {
                m_PointerID[m_PointStat] = int.MinValue;
                m_SubState = 0;
                m_PointStat = -1;
                m_PointerDistance = -1.0f;
                m_DestViewVar = m_ViewVar;
                int tempStat = ProcessPointer_1(ref pointEvents);
                if (tempStat == 0) { return 2; }
                else { return 1; }
            }
            else if (pointEvents[m_PointerID[m_PointStat]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_UP
                 || pointEvents[m_PointerID[m_PointStat]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK)
            {
                m_bTransit = false;
                // A lift keeps the current shift as the base for the next hold-drag; a vanished
                // pointer does not store it.
                m_oldDownPos = m_pointerDownDis;
                m_PointerID[m_PointStat] = int.MinValue;
                m_SubState = 0;
                m_PointStat = -1;
                m_PointerDistance = -1.0f;
                m_DestViewVar = m_ViewVar;
                int tempStat = ProcessPointer_1(ref pointEvents);
                if (tempStat == 0) { return 2; }
                else { return 1; }
            }
            return ProcessPointer_2_Sub1(ref pointEvents);
        }

        if (m_SubState == 2)//Process Zoom
        {
            // Each finger is checked in turn; once slot 0 is cleared, PointStat 1 tells the slot 1
            // check that no finger remains, and otherwise slot 0 is the survivor.
            if (!pointEvents.ContainsKey(m_PointerID[0]))
            {
                m_PointerID[0] = int.MinValue;
                m_PointerDistance = -1.0f;
                m_DestViewVar = m_ViewVar;
                m_SubState = 1;
                m_PointStat = 1;

            }
            else if (pointEvents[m_PointerID[0]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_UP
                    || pointEvents[m_PointerID[0]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK)
            {
                m_PointerID[0] = int.MinValue;
                m_PointerDistance = -1.0f;
                m_DestViewVar = m_ViewVar;
                m_SubState = 1;
                m_PointStat = 1;
            }

            if (!pointEvents.ContainsKey(m_PointerID[1]))
            {
                m_PointerID[1] = int.MinValue;
                m_PointerDistance = -1.0f;
                m_DestViewVar = m_ViewVar;

                if (m_PointStat == 1)
                {
                    m_SubState = 0;
                    m_PointStat = -1;
                }
                else
                {
                    m_SubState = 1;
                    m_PointStat = 0;
                }
            }
                else if (pointEvents[m_PointerID[1]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_UP
                       || pointEvents[m_PointerID[1]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK)
            {
                m_PointerID[1] = int.MinValue;
                m_PointerDistance = -1.0f;
                m_DestViewVar = m_ViewVar;

                if (m_PointStat == 1)
                {
                    m_SubState = 0;
                    m_PointStat = -1;
                }
                else
                {
                    m_SubState = 1;
                    m_PointStat = 0;
                }
            }

            if (m_SubState == 0)
            {
                int tempStat = ProcessPointer_1(ref pointEvents);
                if (tempStat == 0) { return 2; }
                else { return 1; }
            }

            if (m_SubState == 1)
            {
                // The remaining finger restarts swipe-or-hold timing from now and from where it
                // is, and continues as a one-finger gesture in this same batch.
                m_bTransit = false;
                m_oldDownPos = m_pointerDownDis;
                m_pointerDownTime = Time.time;
                m_pointerDownPos = pointEvents[m_PointerID[m_PointStat]].Position;
                return ProcessPointer_2_Sub1(ref pointEvents);
            }

            // Zooms only when at least one finger moved.
            if (pointEvents[m_PointerID[0]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE
                || pointEvents[m_PointerID[1]].PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE)
            {
                Vector2 Pos0 = pointEvents[m_PointerID[0]].Position;
                Vector2 Pos1 = pointEvents[m_PointerID[1]].Position;
                ZoomCamera(Pos0, Pos1);
            }
        }
        return 0;

    }

    public void SetSpeedVar(float panspeed, float tiltspeed, float distspeed)
    {
        // Speeds are 0..1, clamped by LerpFloat. The zoom damping is scaled by the average of
        // screen width and height, cached on the first call: a 1080x1920 screen gives 1500, so
        // speed 0 yields 0.4*1500 = 600 pixels and speed 1 yields 0.15.
        if (m_ScreenAvgSize < 0.0f)
        {
            m_ScreenAvgSize = System.Convert.ToSingle(Screen.width + Screen.height) * 0.5f;
        }

        m_PanModifyVars.x = LerpFloat(ref m_PanModifyVarRange, panspeed);
        m_TiltModifyVars.x = LerpFloat(ref m_TiltModifyVarRange, tiltspeed);
        m_DistanceModifyVars.y = LerpFloat(ref m_DistanceModifyVarsRange, distspeed) * m_ScreenAvgSize;
    }

    private float LerpFloat(ref Vector2 range, float ratio)
    {
        ratio = ratio < 0.0f ? 0.0f : ratio > 1.0f ? 1.0f : ratio;
        return range.x * (1.0f - ratio) + range.y * ratio;
    }

    public void SetInputRect(Rect rect)
    {
        // PanCamera divides finger travel by this rect's width and height, so a nonzero size must
        // be set before panning.
        m_TouchRect.x = rect.x;
        m_TouchRect.y = rect.y;
        m_TouchRect.width = rect.width;
        m_TouchRect.height = rect.height;
    }



    void CalculateView()
    {
        //Pos is relative to target
        Vector3 Pos = new Vector3(
                            m_ViewVar.z * Mathf.Cos(m_ViewVar.y) * Mathf.Cos(m_ViewVar.x),
                            m_ViewVar.z * Mathf.Sin(m_ViewVar.y),
                            m_ViewVar.z * Mathf.Cos(m_ViewVar.y) * Mathf.Sin(m_ViewVar.x)
                        );

        // 0 at the nearest distance and 1 at the farthest; only m_Center_Near_Current is weighted
        // by it, fading as the camera pulls back, while m_Center_Far_Current is always added in
        // full.
        float distratio = (m_ViewVar.z - m_DistanceLimit_Current.x) / (m_DistanceLimit_Current.y - m_DistanceLimit_Current.x);

        Vector3 curLookAtPos = m_Center_Near_Current * (1.0f - distratio) + m_Center_Far_Current + m_CenterModelRoot.transform.position;
        transform.position = curLookAtPos + Pos;
        transform.LookAt(curLookAtPos, new Vector3(0.0f, 1.0f, 0.0f));

        // The shift is applied after LookAt, so the camera slides parallel to the screen without
        // changing its aim.
        Vector2 camMoveDir = GetCamMoveDis(m_pointerDownDis, Vector3.Magnitude(Pos));
        transform.localPosition -= transform.right * camMoveDir.x;
        transform.localPosition -= transform.up * camMoveDir.y;
    }


    private float CaculateTiltDifAsp(Vector3 lookatPos)
    {
        float tiltdif = 0.0f;
        return tiltdif;
    }


    private float AdjustAngleRange(ref float destangle)
    {
        // Returns 0 for angles already in [0, 2π); otherwise it removes whole turns and returns
        // the negated amount removed. E.g. -0.5 gives floor(-0.08) = -1, becomes about 5.783 and
        // returns about +6.283.
        if (destangle < 6.28318548f && destangle >= 0.0f)
        {
            return 0.0f;
        }

        float temp = Mathf.Floor(destangle / 6.28318548f);
        temp *= 6.28318548f;
        destangle -= temp;
        return -temp;
    }



    private void AdjustAngleToNearst(ref float destangle, float refangle)
    {
        // Shifts the angle by whole turns until it lies within (ref - π, ref + π].
        while (destangle > refangle + Mathf.PI)
        {
            destangle -= 6.28318548f;
        }
        while (destangle <= refangle - Mathf.PI)
        {
            destangle += 6.28318548f;
        }
    }

    private void ZoomCamera(Vector2 pos0, Vector2 pos1)
    {
        // Scales the distance by (previous spread + damping) / (new spread + damping), so
        // spreading the fingers gives a ratio below 1 and moves closer. E.g. with damping 30,
        // going from 100 to 200 pixels gives 130/230 ≈ 0.565, so 19 becomes about 10.7, then
        // clamped to the 17.3 minimum. The baseline updates on each call, so the steps compound.
        float dis = Vector2.Distance(pos0, pos1);
        float ratio = (m_PointerDistance + m_DistanceModifyVars.y) / (dis + m_DistanceModifyVars.y); ;
        m_PointerPos[0] = pos0;
        m_PointerPos[1] = pos1;
        m_PointerDistance = dis;
        m_DestViewVar.z *= ratio;

        ClampValue(ref m_DestViewVar.z, ref m_DistanceLimit_Current);
    }

    private void ZoomCamera2(float ratio)
    {
        m_DestViewVar.z *= ratio;
        ClampValue(ref m_DestViewVar.z, ref m_DistanceLimit_Current);
    }

    private Rect m_TouchRect = new Rect();

    private void PanCamera(Vector2 newpos)
    {
        // Delta is old minus new, normalised by the touch rect, so dragging right lowers the pan
        // angle. E.g. a 250-pixel move on a 1000-pixel rect gives 0.25, and the default gain of
        // 3.14 turns it into about 0.785 radians. Pan is unbounded here and wrapped in Update,
        // while tilt is clamped.
        Vector2 delta = m_PointerPos[m_PointStat] - newpos;
        delta.x /= m_TouchRect.width;
        delta.y /= m_TouchRect.height;
        // Storing the new position makes the next delta incremental.
        m_PointerPos[m_PointStat] = newpos;

        Vector2 panDelta = new Vector2(delta.x * m_PanModifyVars.x / (m_ViewVar.z * m_PanModifyVars.y + m_PanModifyVars.z),
                                            delta.y * m_TiltModifyVars.x / (m_ViewVar.z * m_TiltModifyVars.y + m_TiltModifyVars.z));

        m_DestViewVar.x += panDelta.x;
        m_DestViewVar.y += panDelta.y;
        ClampValue(ref m_DestViewVar.y, ref m_TiltLimit_Current);
    }
}
