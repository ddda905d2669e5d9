/*
 * Drives the AR scene. Start loads the dataset group and instantiates each target model, then the
 * Init coroutine binds every tracked image whose name maps to a target to an ARObjDummy and
 * collects them in m_ConnectedObjScript, whose positions serve as model indexes everywhere else.
 * Tracking callbacks only queue changes through SetObjTrackModify and SetSpObjTrackModify.
 * ProcessModify later applies them: it limits how many models are shown at once, and when every
 * target is lost it moves the last center-screen model into a separate center camera view.
 * ProcessTouches routes input first to the mutex panels, then to clicks on models, then to drags
 * on the center or AR model. Pausing hides everything and blocks queued changes until resume.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vuforia;


/// <summary>
/// Awake fetches WindowTouchEventProcessor, ARObjTouchProcessor, ARInfoPanelManager,
/// CommentaryManager, ARIntroParticleManager and ARDataSetManager from this same GameObject with
/// GetComponent, and later code uses most of them without null checks; Init also reads ARObjPool
/// from it.
/// </summary>
public class ARObjManager : MonoBehaviour {
    public Camera m_ARCam;              //AR主攝影機的指標
    public Camera m_CenterCam;          //主動畫的攝影機指標
    public Camera m_VideoCam;           //抓取視訊實景用的攝影機指標
    /// <summary>
    /// Awake captures its position as m_CenterOffset, which becomes the shader world offset while
    /// the center view is shown; a model moved into center view is connected to this root.
    /// </summary>
    public GameObject m_CenterObjRoot;  //主動畫的世界中心
    private CenterCamScript m_CenterCamScript;

    public LocalePanelScript m_LocalePanelScript;

    
	/// <summary>
	/// When false, Init hides and stops every bound dummy right after binding it, so models start
	/// invisible until tracking shows them.
	/// </summary>
	[HideInInspector]
    public bool m_bEnableAtStart = false;   //因為ARManager掛在ARCamera下會自動啟動,只好做這個應變


    //-----------------------------------------------
    //主StateManager
    private StateManager m_SM = null;
	/// <summary>
	/// Set by HideAllObjs and cleared by ReactiveAllObjs; while it is set, ProcessModify discards
	/// every queued change instead of applying it.
	/// </summary>
	private bool m_StopProcess = false;	//為true時不處理

    
    //重要提示立即關閉功能物件
	public NotifyMsgManager m_NotifyManager;

    //AR Interaction
    private WindowTouchEventProcessor m_TouchEventProcessor;
    private ARObjTouchProcessor m_ARTouchProcessor;
    /*----------New---------*/
    private ARInfoPanelManager m_InfoPanelManager;
    private ARIntroParticleManager m_IntroParticleManager;
    private CommentaryManager m_CommentaryManager;
	/// <summary>
	/// Holds the info and locale panels; the index AddMutexPanel returns for each is kept and used
	/// for every later show, hide and query call.
	/// </summary>
	private MutexPanelsManager m_PanelManager;	//新的存放互斥UI的容器

    private ARDataSetManager m_ARDatasetManager;

    //互斥檢視面板
    private int m_ARInfoPanelIndex;
    /*----------End----------*/

    private bool m_bSetCamFocusMode = false;
    /// <summary>
    /// Set whenever the center camera view opens or closes; the next ProcessTouches then clears all
    /// pointer events and returns 0, so a gesture begun in one view does not carry into the other.
    /// </summary>
    private bool bNeedClearEvent = false;


    //---------------------------------------------
    [HideInInspector]
    public List<ARObjDummy> m_ConnectedObjScript = new List<ARObjDummy>();  //存放以Attach到ARObjManager的託孤模型指標
    /// <summary>
    /// Indexes into m_ConnectedObjScript of the models currently shown because they are tracked;
    /// only ProcessModify and HideAllObjs change it.
    /// </summary>
    private HashSet<int> m_DetectedIndexSet = new HashSet<int>();       //偵測到的模型index集合
    /// <summary>
    /// -2 before init, -1 while waiting for the StateManager, 0 while binding trackables, 1 once
    /// Init has finished.
    /// </summary>
    private int m_initState = -2;   //trackable behaviors already done or not

    //--------------------------------------------- 
    private int m_LastDetectIndex = -1; //最後偵測到的模型index(-1:沒偵測到過)
    /// <summary>
    /// Index of the model in the center camera view, or -1 while that view is closed; touch
    /// handling, ReplayAnim and ProcessModify all branch on it being &gt;= 0.
    /// </summary>
    private int m_CenterObjIndex = -1;  //用以指定現正作主動畫的模型index(-1:for whatever scan object)

    //------------------------------------------------
    private HashSet<int> m_DetectedObjIDSet = new HashSet<int>();       //偵測到的ID集合
    /// <summary>
    /// Holds m_SpecialID values taken from models named in m_SpObjTrackModQueue; read by
    /// QueryDetectedSPIDs.
    /// </summary>
    private HashSet<int> m_DetectedSpecialObjID = new HashSet<int>();   //偵測到的特殊功能物件ID集合

    /// <summary>
    /// Maps each tracker name reported by a target's ARObjDummy to that target's position in
    /// m_TargetList, not in m_ConnectedObjScript.
    /// </summary>
    private Dictionary<string, int> m_ObjMapping = new Dictionary<string, int>();  //模型名稱對照指示器

    /// <summary>
    /// Ids are added by AddActiveSPObjID and consumed one at a time by QueryActiveSPObjIndex.
    /// </summary>
    private HashSet<int> m_ActiveSPPartileIDSet = new HashSet<int>();   //準備要顯示的特效物件

    //5/30
    public int m_PanelMutexGroupNumber = 1;
    /// <summary>
    /// Filled anew on each ProcessTouches call: pointer ids a panel claimed, mapped to their
    /// original event type so that type can be put back.
    /// </summary>
    private Dictionary<int, MyTouchEvent.POINTER_EVENT_TYPE> m_PanelContainPoints = new Dictionary<int, MyTouchEvent.POINTER_EVENT_TYPE>();
    private int m_LocaleChangePanelIndex = 1;

    /// <summary>
    /// Instantiated target objects in the order Toolbox returns target names.
    /// </summary>
    private List<GameObject> m_TargetList = new List<GameObject>();
    /// <summary>
    /// Number of slots for shown models; PreprocessModify keeps further detections waiting in
    /// m_ReservedDetectIndex.
    /// </summary>
    public int m_MaxNormalShowTargetNum = 1;
    /// <summary>
    /// Detected models waiting for a free slot. The front is promoted first, and PreprocessModify
    /// may push shown models back onto the front when an exclusive model takes over.
    /// </summary>
    private List<int> m_ReservedDetectIndex = new List<int>();

    
    //Detected Modify Queues
    private Dictionary<int, bool> m_ObjTrackModQueue = new Dictionary<int, bool>();  //紀錄偵測物件index與狀態
    /// <summary>
    /// Keyed by model index into m_ConnectedObjScript; ProcessModify reads that model's
    /// m_SpecialID.
    /// </summary>
    private Dictionary<int, bool> m_SpObjTrackModQueue = new Dictionary<int, bool>();  //紀錄偵測特殊功能物件ID與狀態
    


    //-------------------------------------------------

    void Awake() {
        // Falls back to finding the camera by its hierarchy path when none is assigned in the
        // inspector.
        if(m_ARCam == null)
            m_ARCam = GameObject.Find("ARCamera/Camera").GetComponent<Camera>();

        // Must exist before the panels are added below; m_PanelMutexGroupNumber has to be set in
        // the inspector by the time Awake runs.
        m_PanelManager = new MutexPanelsManager(m_PanelMutexGroupNumber);

        // Reset here so the component always begins in the uninitialized state.
        m_initState = -2;
        m_LastDetectIndex = -1;
        m_CenterObjIndex = -1;
        m_StopProcess = false;
      
        // The center camera must carry a CenterCamScript; Start and the touch path call it without
        // null checks.
        m_CenterCamScript = m_CenterCam.gameObject.GetComponent<CenterCamScript>();
        m_TouchEventProcessor = this.GetComponent<WindowTouchEventProcessor>();
        m_ARTouchProcessor = this.GetComponent<ARObjTouchProcessor>();
        m_InfoPanelManager = this.GetComponent<ARInfoPanelManager>();
        m_CommentaryManager = this.GetComponent<CommentaryManager>();
        m_IntroParticleManager = this.GetComponent<ARIntroParticleManager>();
        m_ARDatasetManager = this.GetComponent<ARDataSetManager>();

        m_ARInfoPanelIndex = m_PanelManager.AddMutexPanel(m_InfoPanelManager);
        m_LocaleChangePanelIndex = m_PanelManager.AddMutexPanel(m_LocalePanelScript);
        // Captured once, so later moves of the root do not change the shader offset.
        m_CenterOffset = m_CenterObjRoot.transform.position;
    }

    void Start () {
        // Routes app pause and resume to OnPaused.
        VuforiaBehaviour.Instance.OnApplicationPauseEvent += OnPaused;

        RefreshCamSpeed();


        //5/7 右邊QRCode View像素限制	//需求變更:將QRCode sprite移除
        Rect inputRect = new Rect();
        // The input rect leaves out margins scaled from a 720-pixel-high layout: 120 units on the
        // left and 125 on the right. At 1920x1080 the scale is 1.5, so x is 180 and width is 1920
        // - 367.5 = 1552.5.
        inputRect.width = Screen.width - 245f * (Screen.height / 720f);
        inputRect.height = Screen.height;
        inputRect.x = 120f * (Screen.height / 720f);
        inputRect.y = 0f;
        // The same rect goes to all three touch consumers, so they agree on which screen area
        // takes input.
        m_TouchEventProcessor.SetInputRect(inputRect);
        m_CenterCamScript.SetInputRect(inputRect);
        m_ARTouchProcessor.SetInputRect(inputRect);

        // The center view's close button leads to HideCenterObj, which returns the model to AR
        // mode.
        this.m_CenterCamScript.SetCloseButtonAction(this.HideCenterObj);
        this.m_CenterCamScript.DisableEvent();
        // Starts with a zero world offset because no model is in center view yet.
        this.SetWorldCenter(false);

        // Starts the chain LoadDataset, AfterLoadDatasetAction, LoadTargetCoroutine, Init; models
        // and detection exist only after it completes.
        LoadDataset();
    }

    void Update()
    {
    }

    private void SetWorldCenter(bool bCenterObjShow)
    {
        if (bCenterObjShow)
        {
            // A global shader vector, so every shader reading _WorldCenterOffset sees the center
            // root position while the center view is shown and zero otherwise.
            Shader.SetGlobalVector("_WorldCenterOffset", m_CenterOffset);
        }
        else
        {
            Shader.SetGlobalVector("_WorldCenterOffset", Vector4.zero);
        }
    }

    public int InitState
    {
        get
        {
            return m_initState;
        }
    }

    /// <summary>
    /// Binds trackables to target dummies. It must run after LoadTargetCoroutine has filled
    /// m_TargetList and m_ObjMapping, because both are read by trackable name here.
    /// </summary>
    private IEnumerator Init()
    {

        m_initState = -1;

        // Polls once per frame until the tracker StateManager is available.
        while (m_SM == null)
        {
            m_SM = TrackerManager.Instance.GetStateManager();
            yield return null;
        }

		//create ar object dummy manager
        m_initState = 0;
    
        // All detection state is reset because indexes into m_ConnectedObjScript are rebuilt
        // below.
        m_DetectedIndexSet.Clear();
        m_DetectedObjIDSet.Clear();
        m_DetectedSpecialObjID.Clear();
        m_ObjTrackModQueue.Clear();
        m_SpObjTrackModQueue.Clear();
        m_ReservedDetectIndex.Clear();

        m_LastDetectIndex = -1;
        m_CenterObjIndex = -1;

        m_ConnectedObjScript.Clear();

    
        //-----------------------------------
        foreach (TrackableBehaviour tb in m_SM.GetTrackableBehaviours())
        {
            // A trackable whose name is not a tracker name of any loaded target is skipped and
            // gets no model index.
            if (m_ObjMapping.ContainsKey(tb.TrackableName))
            {
                tb.gameObject.name = tb.TrackableName;   //將object名字改跟pattern一樣

				ARObjDummy tempscript;
				int subindex = -1;
				
                tempscript = m_TargetList[m_ObjMapping[tb.TrackableName]].GetComponent<ARObjDummy>();
                //------------------------------------
                if (tempscript.m_TrackableType != ARObjDummy.TrackableType.Plane)
                {
                    GameObject targetObj = m_TargetList[m_ObjMapping[tb.TrackableName]];
					tempscript = targetObj.GetComponent<ARObjDummy>();
					// The current list count is passed as the dummy's index, matching the position
					// the Add at the end of this iteration gives it.
					tempscript.Init(tb, this, m_ConnectedObjScript.Count, this.GetComponent<ARObjPool>());
                }
                else
                {
                    // For Plane targets the dummy is looked up in the scene by its
                    // m_TrackableName, so several trackables can share one dummy. It is renamed
                    // and gets Init with a null trackable only when nothing by that name exists
                    // yet.
                    GameObject existObj = GameObject.Find(tempscript.m_TrackableName);      //Plane only

					if(existObj == null)	//沒東西
					{
						existObj = m_TargetList[m_ObjMapping[tb.TrackableName]];
						existObj.name = tempscript.m_TrackableName;
						existObj.GetComponent<ARObjDummy>().Init(null, this, m_ConnectedObjScript.Count, this.GetComponent<ARObjPool>());
					}
					//Add tracker script
					tempscript = existObj.GetComponent<ARObjDummy>();
					// A negative sub-index means the dummy does not list this trackable, and no
					// ARTrackableScript is attached to it.
					subindex = tempscript.GetTrackerIndex(tb.TrackableName);
					
					if(subindex >= 0)
					{
						tb.gameObject.AddComponent<ARTrackableScript>();
                        tb.GetComponent<ARTrackableScript>().Init(tempscript, subindex);
					}
                }


                //只使用Show&Hide來停止Update()會使Destroy無效
                //故關閉也使用Destroy
                if (!m_bEnableAtStart)
                {
                    tempscript.HideAndStop();
                }
                // Appended once per matched trackable, so a Plane dummy reused by several
                // trackables occupies several positions in the list.
                m_ConnectedObjScript.Add(tempscript); //加入關鍵陣列中
            }
        }

        m_initState = 1;
    }


	/// <summary>
	/// Builds a map from each dataset's load URL to whether it loads from storage (any m_STORETYPE
	/// other than 0) and hands it to ARDataSetManager, which later calls AfterLoadDatasetAction.
	/// </summary>
	private void LoadDataset()
	{
        if (m_ARDatasetManager == null)
        {
            m_ARDatasetManager = this.GetComponent<ARDataSetManager>();
        }

        List<string> datasetList = Toolbox.Instance.GetDatasets();
        Dictionary<string, bool> dataSetLocationState = new Dictionary<string, bool>();

        dataSetLocationState.Clear();
        for (int i = 0; i < datasetList.Count; i++)
        {
            ResourceManager.DatasetInfo dataSetInfo = Toolbox.Instance.m_DatasetInfoManager.GetDatasetInfo(datasetList[i]);
            // Datasets without info are skipped without notice.
            if (dataSetInfo == null)
                continue;

            bool bFromStoragePath = dataSetInfo.m_STORETYPE == 0 ? false : true;

            // Dictionary.Add throws if two datasets share a load URL.
            dataSetLocationState.Add(dataSetInfo.DatasetLoadURL, bFromStoragePath);
        }

        m_ARDatasetManager.LoadDatasetGroup(dataSetLocationState, AfterLoadDatasetAction);
	}

    private void AfterLoadDatasetAction()
    {
        // Continues as a coroutine because target instantiation yields between targets.
        StartCoroutine(LoadTargetCoroutine());
    }

    private IEnumerator LoadTargetCoroutine()
    {
        List<string> targetNames = Toolbox.Instance.GetTargets();

        for (int i = 0; i < targetNames.Count; i++)
        {
            ResourceManager.TargetAssetBundleInfo targetAssetBundleInfo = Toolbox.Instance.m_TargetAssetInfoManager.GetTargetAssetInfo(targetNames[i]);
            ResourceManager.AssetLoadResultClass genResult = new ResourceManager.AssetLoadResultClass();
            // Targets are instantiated one after another, each waiting for the previous one, which
            // keeps m_TargetList in the same order as targetNames.
            yield return StartCoroutine(targetAssetBundleInfo.InstantiateAssetsInstant(this, genResult));

            m_TargetList.Add(genResult.m_GameObj);
        }


        //create dictionary mapping
        List<string> trackNames = new List<string>();
        trackNames.Clear();
        for (int i = 0; i < m_TargetList.Count; ++i)
        {
            ARObjDummy tempscript = m_TargetList[i].GetComponent<ARObjDummy>();
            // Fills trackNames with the tracker names of target i; each name must be unique across
            // all targets, since Add throws on a duplicate key.
            tempscript.GetTrackerNames(trackNames);
            for (int j = 0; j < trackNames.Count; ++j)
            {
                m_ObjMapping.Add(trackNames[j], i);
            }
        }

        // Binding must finish before the scene transition ends and the AR UI commands are enabled.
        yield return StartCoroutine(Init());

        var transit = Toolbox.RegisterComponent<SceneTransitScript>();
        transit.EndTransit(this.AfterEndTransitAction, 0);

        StartCoroutine(SetCamFocusMode());

        Toolbox.Instance.SetARUICommandEnable(true, true);
    }

    private void AfterEndTransitAction()
    {
        // Any state other than -2 is left untouched, so this callback cannot move a finished Init
        // back.
        if (m_initState == -2)
        {
            m_initState = -1;
        }
    }

    /// <summary>
    /// Triggers one autofocus, waits one second, then switches to continuous autofocus.
    /// m_bSetCamFocusMode stays false for the whole cycle, so ReSetCamFocusMode ignores requests
    /// while one is running.
    /// </summary>
    private IEnumerator SetCamFocusMode()
    {
        m_bSetCamFocusMode = false;
        // Waits one frame before the first focus call.
        yield return null;

        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO);
        yield return new WaitForSeconds(1);
        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);

        m_bSetCamFocusMode = true;
    }

    public void ReSetCamFocusMode()
    {
        if (!m_bSetCamFocusMode)
        {
            return;
        }

        StartCoroutine(SetCamFocusMode());
    }


    /// <summary>
    /// On resume it refocuses and resumes dummy updates; on pause it hides everything and closes
    /// panels at once. Detection stays blocked by m_StopProcess from pause until ReactiveAllObjs.
    /// </summary>
    public void OnPaused(bool paused)
    {
        if (!paused)
        {
            StartCoroutine(SetCamFocusMode());

            //App resumed      
            ReactiveAllObjs();
        }
        else
        {
            //App paused
            HideAllObjs();
            CloseAllPanelsInstant();
        }
    }

    public void HideAllObjs()
    {
        // Models stay registered, but all detection state is dropped, so after resume a model
        // reappears only through a new tracking event.
        for (int i = 0; i < m_ConnectedObjScript.Count; i++)
        {
            m_ConnectedObjScript[i].HideAndStop();
        }

        // Closes the center view first; HideCenterObj also resets m_LastDetectIndex, so
        // ProcessModify cannot reopen the center view from stale data.
        HideCenterObj();

        m_DetectedIndexSet.Clear();
        m_DetectedObjIDSet.Clear();
        m_DetectedSpecialObjID.Clear();
        m_ObjTrackModQueue.Clear();
        m_SpObjTrackModQueue.Clear();
        m_ReservedDetectIndex.Clear();

        m_StopProcess = true;
    }

    public void ReactiveAllObjs()
    {
        // Only resumes updates; nothing is re-added to the detected sets here.
        for (int i = 0; i < m_ConnectedObjScript.Count; i++)
        {
            m_ConnectedObjScript[i].ResumeUpdate();
        }
		
		m_StopProcess = false;
    }

    /// <summary>
    /// Returns the clicked model's ProcessClick result, or 0 when nothing was clicked; ClickID gets
    /// that model's m_ID or stays -1. Panels see touches first, then a click is hit-tested, then
    /// drags go to the center or AR model.
    /// </summary>
    public int ProcessTouches(Touch[] touches, out int ClickID)
    {
        bool bClick = false;
        Vector3 ClickPosition = Vector3.zero;
        int clickObjIndex = -1;
        ClickID = -1;
        int clickPartIndex = -1;
        // A sentinel larger than any hit distance accepted below, where the ray limits are 2000
        // and 3000.
        float closet_dist = 100000f;
        float hit_dist = 0;
        int partIndex = 0;


        m_TouchEventProcessor.UpdatePointers(touches);

        // After a view switch, pointer events are dropped for this one call.
        if (bNeedClearEvent)
        {
            bNeedClearEvent = false;
            m_TouchEventProcessor.ClearEvent();
            return 0;
        }

        m_PanelContainPoints.Clear();
        // If any panel consumed the touches, no model gets them this call.
        if (m_PanelManager.ProcessAllPanelsTouchEvent(ref m_TouchEventProcessor.m_PointEvents, ref m_PanelContainPoints) > 0)
        {
            m_TouchEventProcessor.ClearDeadPoint();
            return 0;
        }

        // Pointers inside a panel are marked PT_UP so the models ignore them;
        // RestorePanelEventPoints puts the original types back before the normal return.
        ReservePanelEventPoints();

        foreach (KeyValuePair<int, MyTouchEvent> touch in m_TouchEventProcessor.m_PointEvents)
        {
            // Only the first click in enumeration order is used.
            if (touch.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK)
            {
                bClick = true;
                ClickPosition = new Vector3(touch.Value.Position.x, touch.Value.Position.y, 1);
                break;
            }
        }

        if (bClick)
        {
            // In center view only the center model is hit-tested, with a ray from the center
            // camera.
            if (m_CenterObjIndex >= 0)
            {
                Ray checkray = m_CenterCam.ScreenPointToRay(ClickPosition);
                partIndex = m_ConnectedObjScript[m_CenterObjIndex].CheckClosetHit(checkray, 2000f, ref hit_dist);
                if (partIndex > -1)
                {
                    clickPartIndex = partIndex;
                    ClickID = m_ConnectedObjScript[m_CenterObjIndex].m_ID;
                    // Clearing events here stops the click from also acting as a drag further
                    // down.
                    m_TouchEventProcessor.ClearEvent();
                    return m_ConnectedObjScript[m_CenterObjIndex].ProcessClick(clickPartIndex);
                }
            }
            else
            {
                Ray checkray = m_ARCam.ScreenPointToRay(ClickPosition);
                // In AR mode every shown model is tested and the nearest hit wins; for example,
                // hits at 800 and 450 pick the model hit at 450.
                foreach (int model_index in m_DetectedIndexSet)
                {
                    partIndex = m_ConnectedObjScript[model_index].CheckClosetHit(checkray, 3000f, ref hit_dist);
                    if (partIndex > -1 && hit_dist < closet_dist)
                    {
                        closet_dist = hit_dist;
                        clickObjIndex = model_index;
                        clickPartIndex = partIndex;
                    }
                }

                if (clickObjIndex > -1)
                {
                    ClickID = m_ConnectedObjScript[clickObjIndex].m_ID;
                    m_TouchEventProcessor.ClearEvent();
                    return m_ConnectedObjScript[clickObjIndex].ProcessClick(clickPartIndex);
                }
            }
        }

        // The remaining pointers drive the center model and then the center camera; if the camera
        // reports it used the input, the events are cleared.
        if (m_CenterObjIndex >= 0)
        {
            m_ConnectedObjScript[m_CenterObjIndex].ProcessTouch(ref m_TouchEventProcessor.m_PointEvents);
            if (m_CenterCamScript.ProcessTouchInputs(ref m_TouchEventProcessor.m_PointEvents))
            {
                m_TouchEventProcessor.ClearEvent();
            }
        }
        else
        {
            // The Y rotation from the drag is applied to the model GetLastDispModel picks, after
            // that model has seen the touches itself.
            float arYRot = m_ARTouchProcessor.ProcessYRotate(ref m_TouchEventProcessor.m_PointEvents);
            int lastDispObj = GetLastDispModel();

            if (lastDispObj >= 0)
            {
                m_ConnectedObjScript[lastDispObj].ProcessTouch(ref m_TouchEventProcessor.m_PointEvents);
            }


            if (lastDispObj >= 0)
            {
                m_ConnectedObjScript[lastDispObj].RotateYAxi(arYRot);
            }
        }

        RestorePanelEventPoints();

        // Drops ended pointers only after every consumer has seen them.
        m_TouchEventProcessor.ClearDeadPoint();
        return 0;
        
    }

    private void ReservePanelEventPoints()
    {
        foreach (KeyValuePair<int, MyTouchEvent.POINTER_EVENT_TYPE> pair in m_PanelContainPoints)
        {
            if(m_TouchEventProcessor.m_PointEvents[pair.Key].PointerEvent != MyTouchEvent.POINTER_EVENT_TYPE.PT_UP)
            {
                m_TouchEventProcessor.m_PointEvents[pair.Key].PointerEvent = MyTouchEvent.POINTER_EVENT_TYPE.PT_UP;
            }
        }
    }

    private void RestorePanelEventPoints()
    {
        foreach (KeyValuePair<int, MyTouchEvent.POINTER_EVENT_TYPE> pair in m_PanelContainPoints)
        {
            // Pointers that disappeared in the meantime are skipped.
            if (m_TouchEventProcessor.m_PointEvents.ContainsKey(pair.Key))
            {
                m_TouchEventProcessor.m_PointEvents[pair.Key].PointerEvent = pair.Value;
            }
        }
    }

    /// <summary>
    /// Position of m_CenterObjRoot captured in Awake and used by SetWorldCenter.
    /// </summary>
    private Vector3 m_CenterOffset;
    public void HideCenterObj()
    {
        // Moves the center model back under the AR root with the video camera, hides it and turns
        // off center camera input.
        if (m_CenterObjIndex >= 0)           //之前有AR動畫
        {
            m_CenterCam.gameObject.SetActive(false);
            m_ConnectedObjScript[m_CenterObjIndex].ConnectToARRoot(m_VideoCam);
            m_ConnectedObjScript[m_CenterObjIndex].SetVisble(false);
            m_CenterObjIndex = -1;
        
            m_CenterCamScript.DisableEvent();
            bNeedClearEvent = true;

            SetWorldCenter(false);
        }
        // Always cleared, even when no center view was open.
        m_LastDetectIndex = -1;
    }

    //--------------------------------------------------------------
    private void PreprocessModify()
    {
        //偵測多個物件時不納入排除範圍if
        bool bConstExclude = false;
        // escapeCounter counts occupied slots, and bConstExclude records that a shown model is
        // exclusive (m_Exclude). Together they decide below how many reserved models may be
        // promoted into m_ObjTrackModQueue for ProcessModify.
        int escapeCounter = m_DetectedIndexSet.Count;
        foreach (int model_index in m_DetectedIndexSet)
        {
            if (m_ConnectedObjScript[model_index].m_Exclude)
            {
                bConstExclude = true;
            }
        }

        List<int> CompletedModIndex = new List<int> ();
        CompletedModIndex.Clear();

        foreach (KeyValuePair<int, bool> modifyPair in m_ObjTrackModQueue)
        {
            // A lost model that is shown frees a slot and stays queued so ProcessModify hides it;
            // a lost model that was only reserved, or is not known at all, is just dropped from
            // the queue.
            if (!modifyPair.Value)
            {
                if (m_DetectedIndexSet.Contains(modifyPair.Key))
                {
                    escapeCounter--;

                    if (m_ConnectedObjScript[modifyPair.Key].m_Exclude)
                    {
                        bConstExclude = false;
                    }
                }
                else if (m_ReservedDetectIndex.Contains(modifyPair.Key))
                {
                    m_ReservedDetectIndex.Remove(modifyPair.Key);
                    CompletedModIndex.Add(modifyPair.Key);
                }
                else
                {
                    CompletedModIndex.Add(modifyPair.Key);
                }

            }
            else
            {
                // A found model is never shown directly: it joins the reserve (once) and its queue
                // entry is removed, so only a promotion below can queue it again.
                if (!m_DetectedIndexSet.Contains(modifyPair.Key) && !m_ReservedDetectIndex.Contains(modifyPair.Key))
                {
                    m_ReservedDetectIndex.Add(modifyPair.Key);
                }

                CompletedModIndex.Add(modifyPair.Key);
            }
        }

        for (int i = 0; i < CompletedModIndex.Count; ++i)
        {
            m_ObjTrackModQueue.Remove(CompletedModIndex[i]);
        }



        // Nothing is promoted while an exclusive model is still shown or every slot is taken.
        if (bConstExclude || m_MaxNormalShowTargetNum <= escapeCounter)
            return;


        // Example: with max 2, one model shown and reserve [5, 7], diffCounter is 1, so only 5 is
        // considered.
        int diffCounter = m_MaxNormalShowTargetNum - escapeCounter;

        diffCounter = diffCounter > m_ReservedDetectIndex.Count ? m_ReservedDetectIndex.Count : diffCounter;

        CompletedModIndex.Clear();
        for (int i = 0; i < diffCounter; ++i)
        {
            // An exclusive model within reach replaces everything: each shown model not already
            // queued is pushed to the reserve front and queued as lost, the exclusive model is
            // queued as found, and this pass ends.
            if (m_ConnectedObjScript[m_ReservedDetectIndex[i]].m_Exclude)
            {
                int excludeKey = m_ReservedDetectIndex[i];
                m_ReservedDetectIndex.RemoveAt(i);

                foreach (int model_index in m_DetectedIndexSet)
                {
                    if (!m_ObjTrackModQueue.ContainsKey(model_index))
                    {
                        m_ReservedDetectIndex.Insert(0, model_index);
                        SetObjTrackModify(model_index, false);
                    }
                }

                SetObjTrackModify(excludeKey, true);
                return;
            }
        }

        // Otherwise reserved models are queued as found from the front until the slots fill or the
        // reserve is empty. Example: with max 1, nothing shown and queue {3: found}, index 3 goes
        // to the reserve, is queued again as found here, and ProcessModify shows it.
        while (escapeCounter < m_MaxNormalShowTargetNum)
        {
            if (m_ReservedDetectIndex.Count < 1)
            {
                return;
            }

            escapeCounter++;
            SetObjTrackModify(m_ReservedDetectIndex[0], true);
            m_ReservedDetectIndex.RemoveAt(0);
        }

    }

    public bool IsShowTargetFull()
    {
        // Returns true while fewer models are shown than m_MaxNormalShowTargetNum, and false once
        // the count reaches it.
        if (m_DetectedIndexSet.Count >= m_MaxNormalShowTargetNum)
            return false;
        else
            return true;
    }


    /// <summary>
    /// 顯示與隱藏暫時分開送，以免因時間問題遺留中間狀態
    /// </summary>
    public void ProcessModify()
    {
        // While paused, queued and reserved changes are thrown away rather than kept for resume.
        if (m_StopProcess)
        {
            m_ObjTrackModQueue.Clear();
            m_SpObjTrackModQueue.Clear();
            m_ReservedDetectIndex.Clear();
			return;
		}

        // Must run first: it decides which found models get a slot and rewrites m_ObjTrackModQueue
        // accordingly.
        PreprocessModify();

        // Special objects bypass the slot limit; their m_SpecialID is added or removed directly.
        foreach (KeyValuePair<int, bool> modifyPair in m_SpObjTrackModQueue)
        {
            if (modifyPair.Value)
            {
                m_DetectedSpecialObjID.Add(m_ConnectedObjScript[modifyPair.Key].m_SpecialID);
            }
            else
            {
                m_DetectedSpecialObjID.Remove(m_ConnectedObjScript[modifyPair.Key].m_SpecialID);
            }
        }

        m_SpObjTrackModQueue.Clear();

        // Shows are applied before hides, in two passes over the same queue.
        foreach (KeyValuePair<int, bool> modifyPair in m_ObjTrackModQueue)
        {
            if (modifyPair.Value)
            {
                m_DetectedIndexSet.Add(modifyPair.Key);
                m_DetectedObjIDSet.Add(m_ConnectedObjScript[modifyPair.Key].m_ID); //偵測到的ID集合
                m_ConnectedObjScript[modifyPair.Key].SetVisble(true);

                // A model re-detected while it is in center view is returned to AR mode;
                // m_CenterObjIndex itself is reset further down in this method.
                if (modifyPair.Key == m_CenterObjIndex)  //是現正作主動畫的模型index?
                {
                    m_CenterCam.gameObject.SetActive(false);
                    m_ConnectedObjScript[modifyPair.Key].ConnectToARRoot(m_VideoCam);

                    m_CenterCamScript.DisableEvent();
                    bNeedClearEvent = true;
                }

                // Only center-screen models can become m_LastDetectIndex, the candidate for the
                // center view.
                if (m_ConnectedObjScript[modifyPair.Key].m_CenterScreen)    //是現在的主角?
                {
                    m_LastDetectIndex = modifyPair.Key;
                }
            }
        }

        //--------------------------------------------------------------
        foreach (KeyValuePair<int, bool> modifyPair in m_ObjTrackModQueue)
        {
            if (!modifyPair.Value)
            {
                m_DetectedIndexSet.Remove(modifyPair.Key);
                m_DetectedObjIDSet.Remove(m_ConnectedObjScript[modifyPair.Key].m_ID); //偵測到的ID集合

                //是否為最後一個顯示物件(是的話會開啟主動畫Center Cam)
                if (modifyPair.Key != m_LastDetectIndex || !m_ConnectedObjScript[modifyPair.Key].m_CenterScreen)
                {
                    // A lost center-screen model that is m_LastDetectIndex stays visible, so the
                    // branch below can move it into the center view.
                    m_ConnectedObjScript[modifyPair.Key].SetVisble(false);  //否則隱藏
                }
            }
        }

        //--------------------------------------------------------------
        if (m_DetectedIndexSet.Count > 0)    //偵測到模型了
        {
            // Any detection closes the center view; the center model is hidden unless it is itself
            // among the detected models.
            if (m_CenterObjIndex >= 0)       //之前有AR動畫
            {
                if (!m_DetectedIndexSet.Contains(m_CenterObjIndex))
                {
                    m_ConnectedObjScript[m_CenterObjIndex].ConnectToARRoot(m_VideoCam);
                    m_ConnectedObjScript[m_CenterObjIndex].SetVisble(false);
                }
                m_CenterCam.gameObject.SetActive(false);
                //---------------
                m_CenterCamScript.DisableEvent();
                bNeedClearEvent = true;
                m_CenterObjIndex = -1;

                SetWorldCenter(false);
            }


            //偵測到的object不包含最後一個
            if (m_LastDetectIndex >= 0 && !m_DetectedIndexSet.Contains(m_LastDetectIndex))
            {
                // When the remembered model is no longer tracked, it is hidden and a new one is
                // chosen: the last center-screen model in the set's enumeration order, else the
                // last model enumerated. The set is non-empty here, so last_detected_obj always
                // ends up valid.
                m_ConnectedObjScript[m_LastDetectIndex].SetVisble(false);
                int last_detected_obj = -1;

                m_LastDetectIndex = -1;
                foreach (int model_index in m_DetectedIndexSet)
                {

                    last_detected_obj = model_index;
                    if (m_ConnectedObjScript[model_index].m_CenterScreen)
                    {
                        m_LastDetectIndex = model_index;
                    }
                }

                //在被偵測到的物件裡面有中心顯示物件
                if (m_LastDetectIndex >= 0)
                {
                    m_ConnectedObjScript[m_LastDetectIndex].ReAttach();
                }
                else
                {//只有非中心顯示模型
                    m_ConnectedObjScript[last_detected_obj].ReAttach();
                }
            }

            Toolbox.Instance.SetARUICommandEnable(true, false);            
        }
        else if (m_LastDetectIndex >= 0 && m_CenterObjIndex < 0)  //無偵測到模型,之前有偵測.且無動畫
        {
            // Reached only when nothing is tracked, a center-screen model was last seen and the
            // center view is closed: that model moves under m_CenterObjRoot and is shown through
            // the center camera.
            m_CenterCam.gameObject.SetActive(true);
            m_CenterObjIndex = m_LastDetectIndex;   //以先前偵測到的物件秀主動畫
            m_ConnectedObjScript[m_LastDetectIndex].ConnectToCenterObj(m_CenterObjRoot, m_CenterCam);
            m_ConnectedObjScript[m_LastDetectIndex].SetVisble(true);

            //如果使用客製化相機設定
            if (!m_ConnectedObjScript[m_LastDetectIndex].GetCenterCamVars(
            ref m_CenterCamScript.m_Center_Near_Current,
            ref m_CenterCamScript.m_Center_Far_Current,
            ref m_CenterCamScript.m_TiltLimitDefault_Current,
            ref m_CenterCamScript.m_TiltTopButtomMin_Current,
            ref m_CenterCamScript.m_ScreenMoveArea_Current,
            ref m_CenterCamScript.m_DistanceLimit_Current,
            ref m_CenterCamScript.m_DefaultViewVar_Current
            ))
            {
                // When the model supplies no custom camera values, the center camera falls back to
                // its default view values.
                m_CenterCamScript.SetDefualtViewVars();
            }


            m_CenterCamScript.EnableEvent();
            bNeedClearEvent = true;

            SetWorldCenter(true);
        }

        // The queue is emptied only here, after both passes have read it.
        m_ObjTrackModQueue.Clear();
    }

    private int GetLastDispModel()
    {
        // With nothing tracked this is m_LastDetectIndex, possibly -1; otherwise it is that index
        // while it is still tracked, else the last index in the set's enumeration order.
        if (m_DetectedIndexSet.Count <= 0)  //沒有顯示任何ar物件
            return m_LastDetectIndex;

        if (m_DetectedIndexSet.Contains(m_LastDetectIndex))
        {
            return m_LastDetectIndex;
        }
        else
        {
            int rtnIndex = -1;
            foreach (int model_index in m_DetectedIndexSet)
            {
                rtnIndex = model_index;
            }

            return rtnIndex;
        }
    }

    public void SetSpObjTrackModify(int index, bool bDetected)
    {
        // Writes under a lock, and a later call for the same index overwrites the earlier state,
        // so only the latest state per index reaches ProcessModify.
        lock (m_SpObjTrackModQueue)
        {
            if (m_SpObjTrackModQueue.ContainsKey(index))
            {
                m_SpObjTrackModQueue[index] = bDetected;
            }
            else
            {
                m_SpObjTrackModQueue.Add(index, bDetected);
            }
        }
    }

    public void SetObjTrackModify(int index, bool bDetected)
    {
        // Same overwrite rule as SetSpObjTrackModify; PreprocessModify also calls this to queue
        // its promotions and demotions.
        lock (m_ObjTrackModQueue)
        {
            if (m_ObjTrackModQueue.ContainsKey(index))
            {
                m_ObjTrackModQueue[index] = bDetected;
            }
            else
            {
                m_ObjTrackModQueue.Add(index, bDetected);
            }
        }
    }

    public void OnLocaleChange()
    {
        // A result of 0 from HasLocaleContent shows a notice to the user.
        if (m_InfoPanelManager.HasLocaleContent(Toolbox.Instance.GetLocale()) == 0)
        {
            SetNotifyMsg("当前展品只支持中文！");
        }

        // The locale panel closes after a 0.3 second delay, while the info panel and commentary
        // switch locale right away and the commentary replays.
        StartCoroutine(LateCloseLocalePanel());
        m_InfoPanelManager.ChangeLocale();
        m_CommentaryManager.ChangeLocale();
        m_CommentaryManager.ReplaySound(true);
    }

    public int OpenInfoPanel()
    {
        // With auto close on and no content, the user is asked to scan a card and 0 is returned
        // instead of the panel manager's result.
        if (m_InfoPanelManager.m_AutoClose && !m_InfoPanelManager.HasContent())
        {
            SetNotifyMsg("请扫描卡片！");
            return 0;
        }


        return m_PanelManager.ShowPanel(m_ARInfoPanelIndex, true);
    }

    public int CloseInfoPanel()
    {
        return m_PanelManager.HidePanel(m_ARInfoPanelIndex);
    }

    public bool IsInfoPanelOpened()
    {
        // Only a return value above 1 from IsPanelShow counts as open.
        if (m_PanelManager.IsPanelShow(m_ARInfoPanelIndex) > 1) return true; else return false;
    }

    public void AttachInfoPanel(ARObjInfoPanel panel)
    {
        m_InfoPanelManager.SetSource(panel);
    }

    public void DetachInfoPanel(ARObjInfoPanel panel)
    {
        // The panel closes only when UnsetSource reports true.
        if (m_InfoPanelManager.UnsetSource(panel))
        {
            CloseInfoPanel();
        }
    }

    public void AttachCommVoice(ARObjCommentaryClass voiceclass)
    {

        m_CommentaryManager.SetSoundSource(voiceclass);
    }

    public void DetachCommVoice(ARObjCommentaryClass voiceclass)
    {
        m_CommentaryManager.UnsetSoundSource(voiceclass);
    }

    public void ReplayCommVoice()
    {
        // A false replay result leads to a notice asking the user to scan a card.
        if (!m_CommentaryManager.ReplaySound(true))
        {
            SetNotifyMsg("请扫描卡片！");
        }
    }

    //---------------------------封裝的MutexPanel函式-----------------------------
    public void CloseAllPanelsInstant()
    {
        m_PanelManager.CloseAllPanelInstant();
    }
    //----------------------------------------------------------

    public bool PlayIntroParticleEff(int index, GameObject rootObj)
    {
        m_IntroParticleManager.PlayParticleEff(index, rootObj);

        // Always reports true, whatever the particle manager did.
        return true;
    }

    public void StopIntroParticleEff(int index)
    {
        m_IntroParticleManager.StopParticleEff(index);
    }

    public void RefreshCamSpeed()
    {
        // The pan speed is shared by the center camera and the AR Y rotation.
        m_CenterCamScript.SetSpeedVar(Toolbox.Instance.m_PanSpeed, Toolbox.Instance.m_TiltSpeed, Toolbox.Instance.m_DistSpeed);

        m_ARTouchProcessor.SetRotateSpeed(Toolbox.Instance.m_PanSpeed);
    }

	public int OpenLocalePanel()
	{
		return m_PanelManager.ShowPanel(m_LocaleChangePanelIndex, true);
	}
	
	public int CloseLocalePanel()
	{
		return m_PanelManager.HidePanel(m_LocaleChangePanelIndex);
	}

    public bool IsLocalePanelOpened()
    {
        if (m_PanelManager.IsPanelShow(m_LocaleChangePanelIndex) > 1) return true; else return false;
    }

    public void SetNotifyMsg(string Str)
    {
        m_NotifyManager.PutString(Str);
    }

    private IEnumerator LateCloseLocalePanel()
    {
        yield return new WaitForSeconds(0.3f);   
		CloseLocalePanel();
    }

    public IEnumerator RestartCamera()
    {
        // Restarts the camera in the direction stored in Toolbox, waiting one frame between Init
        // and Start; tracking restarts only if StopTracking actually stopped an active tracker.
        bool needsObjectTrackerRestart = StopTracking();

        CameraDevice.Instance.Stop();
        CameraDevice.Instance.Deinit();

        if (Toolbox.Instance.m_bBackCamera)
        {
            CameraDevice.Instance.Init(CameraDevice.CameraDirection.CAMERA_BACK);
        }
        else
        {
            CameraDevice.Instance.Init(CameraDevice.CameraDirection.CAMERA_FRONT);
        }
        yield return null;

        CameraDevice.Instance.Start();

        if (needsObjectTrackerRestart)
            RestartTracking();

        //for support wide angle lens of ipad.
        m_ARCam.transform.parent.GetComponent<VuforiaBehaviour>().enabled = false;
        m_ARCam.transform.parent.GetComponent<VuforiaBehaviour>().enabled = true;

        StartCoroutine(SetCamFocusMode());
    }


    public void ChangeCamera()
    {
        // Unlike RestartCamera, this initializes the opposite direction with no frame wait, then
        // flips m_bBackCamera so the flag matches the new camera.
        bool needsObjectTrackerRestart = StopTracking();

        CameraDevice.Instance.Stop();
        CameraDevice.Instance.Deinit();
        if (Toolbox.Instance.m_bBackCamera)
        {
            CameraDevice.Instance.Init(CameraDevice.CameraDirection.CAMERA_FRONT);
        }
        else
        {
            CameraDevice.Instance.Init(CameraDevice.CameraDirection.CAMERA_BACK);
        }
        CameraDevice.Instance.Start();

        if (needsObjectTrackerRestart)
            RestartTracking();

        //for support wide angle lens of ipad.
        m_ARCam.transform.parent.GetComponent<VuforiaBehaviour>().enabled = false;
        m_ARCam.transform.parent.GetComponent<VuforiaBehaviour>().enabled = true;

        Toolbox.Instance.m_bBackCamera = !Toolbox.Instance.m_bBackCamera;

        StartCoroutine(SetCamFocusMode());
    }

    bool RestartTracking()
    {
        bool trackerStarted = false;

        // Starts the ObjectTracker only if it exists and is inactive; returns Start's result, or
        // false when nothing was started.
        Tracker objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        if (objectTracker != null && !objectTracker.IsActive)
        {
            trackerStarted = objectTracker.Start();
        }

        return trackerStarted;

    }

    bool StopTracking()
    {
        bool trackerStopped = false;

        // Returns true only when an active tracker was stopped, so callers restart tracking only
        // when it was running before.
        Tracker objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        if (objectTracker != null && objectTracker.IsActive)
        {
            objectTracker.Stop();
            trackerStopped = true;
        }

        return trackerStopped;
    }

    public void QueryDetectedSPIDs(Dictionary<int, bool> outlist, HashSet<int> keycollection)
    {
        // For every key, writes true or false into outlist, overwriting any earlier value; entries
        // for keys outside keycollection are left as they were.
        foreach (int key in keycollection)
        {
            if (m_DetectedSpecialObjID.Contains(key))
            {
                outlist[key] = true;
            }
            else
            {
                outlist[key] = false;
            }
        }
    }

    public void QueryDetectedObjIDs(Dictionary<int, bool> outlist, HashSet<int> keycollection)
    {
        // Same as QueryDetectedSPIDs, but checks the m_ID values of the shown models.
        foreach (int key in keycollection)
        {
            if (m_DetectedObjIDSet.Contains(key))
            {
                outlist[key] = true;
            }
            else
            {
                outlist[key] = false;
            }
        }
    }

    public void AddActiveSPObjID(int spParticleIndex)
    {
        m_ActiveSPPartileIDSet.Add(spParticleIndex);
    }

    public bool QueryActiveSPObjIndex(int spParticleIndex)
    {
        // Consumes the id: returns true once after AddActiveSPObjID, then false until the id is
        // added again.
        if (m_ActiveSPPartileIDSet.Contains(spParticleIndex))
        {
            m_ActiveSPPartileIDSet.Remove(spParticleIndex);
            return true;
        }

        return false;
    }

    public void RemoveActiveSPObjID(int spParticleIndex)
    {
        m_ActiveSPPartileIDSet.Remove(spParticleIndex);
    }


    public void ReplayAnim()
    {
        // In center view only the center model replays; otherwise every shown model does.
        if (m_CenterObjIndex >= 0)       //之前有AR動畫
        {
            m_ConnectedObjScript[m_CenterObjIndex].ReplayAnim();
        }
        else
        {
            foreach (int model_index in m_DetectedIndexSet)
            {
                m_ConnectedObjScript[model_index].ReplayAnim();
            }
        }
    }
}
