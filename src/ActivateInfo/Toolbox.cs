/*
 * Acts as the app-wide singleton that holds shared settings, user and activation records, resource
 * managers and a JSON adapter, alongside a touch swipe detector and helpers that store user and
 * activation data. Toolbox.Awake builds every helper object and seeds stored preferences, so other
 * code should reach them only after Awake has run. Preference setters write through to PlayerPrefs
 * and read the value back, so each cached field holds what was last written to or read from
 * storage. Activation data lives in a file under the persistent data path or in a PlayerPrefs
 * string, and login details live in PlayerPrefs entries, three of which pass through CryptClass.
 * GenProductLoadList fills the dataset and target lists that GetDatasets and GetTargets hand out.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using ResourceManager;
using WebCommu;
using ActivateInfo;
using UserInfo;
using Middleware;
using Vuforia;
using UnityJsonInterface;
using Newtonsoft.Json;

public class Toolbox : Singleton<Toolbox>
{
    public bool m_bUseTouch;
	public bool m_bUseLocalWebURL;
	public int m_UserLevel;
	public bool m_bLoadFinish;
	
	public float m_PanSpeed;
	public float m_TiltSpeed;
	public float m_DistSpeed;
	public bool m_bBackCamera;
	//Here we store the ratio value of the device
	public float m_AspRatio;
    public bool m_bEnablePauseVideo;
    /// <summary>
    /// When true, SetARUICommandEnable and the ARUICommand setter return without changing anything.
    /// </summary>
    private bool m_HideUI;
	
	public int m_NewUser;

    /// <summary>
    /// Cached copies of the PlayerPrefs keys "ShowHelp", "ProductHelp", "ShowAIHelp" and "Locale";
    /// the matching Get methods refresh them from storage on every call.
    /// </summary>
    private int m_ShowHelpState;
    private int m_ProductHelpState;
    private int m_ShowAIHelpState;
    private int m_CurrentLocale;
    public List<LocaleClass> m_Locales = new List<LocaleClass>();
	public int m_PlayIntroMovieState = 1;
    public bool m_bShowSinaWebo = true;
    public float m_VideoGrabTime = 3f;

    public WebCommu.WebCallClass	        m_WebCallHelper;
    public UserInfo.UserInfoClass           m_UserInfo;
    public ActivateInfo.ActivateInfoClass   m_ActivateInfo;

    public ResourceManager.ModelAssetBundleInfoManager  m_ModelAssetInfoManager;
    public ResourceManager.TargetAssetBundleInfoManager m_TargetAssetInfoManager;
    public ResourceManager.DatasetInfoManager           m_DatasetInfoManager;
    public ResourceManager.ImageResInfoManager          m_ImageResInfoManager;
    public ResourceManager.VideoAssetFileInfoManager    m_VideoFileInfoManager;
    public ResourceManager.ProductInfoManager           m_ProductInfoManager;

    public UnityJsonImplement          m_Json;

    /// <summary>
    /// Product resources keyed by product id; GenProductLoadList looks up the ids returned by
    /// m_ProductInfoManager here and skips any id that is absent.
    /// </summary>
    public Dictionary<int, ProductResSet>           m_AllProductResSet;
    public WebInfodataCache                         m_WebInfoDataCache;

    /// <summary>
    /// AR UI remote command state: -2 means paused, -3 disabled, and 0 or any later value assigned
    /// through ARUICommand means active. The setter refuses changes while the value is -2 or below.
    /// </summary>
    private int m_ARUICommand = -2;

    private bool			    m_CopyStreamingAssets;
    /// <summary>
    /// Filled by InitDatasetsAndTargets or by GenProductLoadList; GetDatasets and GetTargets return
    /// these same list objects, so callers holding them see every later refill.
    /// </summary>
    private List<string>		m_LoadDatasets;
    private List<string>		m_LoadTargets;

    protected Toolbox()
    {

    }

    /// <summary>
    /// Unity calls this before Start; it creates every helper object and seeds the PlayerPrefs
    /// defaults, so code that uses m_Json or the user and activation objects must run after it.
    /// </summary>
    void Awake()
    {
        m_NewUser = 0;
        m_UserInfo = new UserInfo.UserInfoClass();
        m_ActivateInfo = new ActivateInfo.ActivateInfoClass();
        m_WebCallHelper = new WebCommu.WebCallClass();
		m_WebCallHelper.SetBaseUrl("https://www.service-host.example:8088/app_http_service.jspx?");

		m_bLoadFinish = false;
		m_bUseTouch = true;
        m_CurrentLocale = 0;
		m_UserLevel = 0;
		
		m_Locales.Clear ();
		m_Locales.Add (new LocaleClass(0, "Chn", "中文"));

		m_PlayIntroMovieState = 1;    

		m_bBackCamera = true;
        
        // Divides the longer screen side by the shorter, so the ratio is at least 1 in either
        // orientation; a 1080 by 1920 portrait screen gives 1920 / 1080 ≈ 1.78, the same as in
        // landscape.
        if(Screen.width < Screen.height)
        {
            m_AspRatio = Convert.ToSingle(Screen.height) / Convert.ToSingle(Screen.width);
        }
        else
        {
            m_AspRatio = Convert.ToSingle(Screen.width) / Convert.ToSingle(Screen.height);
        }
        
        // Each FirstSet call writes its default only when the key is missing, so values changed in
        // an earlier session survive; the speeds default to 0.5 and the locale to index 0.
        FirstSetShowHelpState(1);
        FirstSetProductHelpState(1);
        FirstSetShowAIHelpState(1);
        FirstSetControlSpeed(0.5f, 0.5f, 0.5f);
        FirstSetLocale(0);
		
        m_ARUICommand = -2;

        m_Json = new UnityJsonImplement();

        m_AllProductResSet = new Dictionary<int, ProductResSet>();
        m_AllProductResSet.Clear();
        m_WebInfoDataCache = new WebInfodataCache();

        m_LoadDatasets = new List<string>();
        m_LoadTargets = new List<string>();

        m_bShowSinaWebo = true;
    }

    [Obsolete("Test Function")]
    public void InitDatasetsAndTargets()
    {
        // Clearing before adding keeps a second call from duplicating entries.
        m_LoadDatasets.Clear();

        m_LoadDatasets.Add("Dataset_Monki_Try");

        m_LoadTargets.Clear();

        //Target List

        m_LoadTargets.Add("tar_changjinglu");
        m_LoadTargets.Add("tar_daxiang");
        m_LoadTargets.Add("tar_liebao");
        m_LoadTargets.Add("tar_li");
        m_LoadTargets.Add("tar_xiangjiao");
        m_LoadTargets.Add("tar_yumi");

        m_LoadTargets.Add("tar_mingnong");
        m_LoadTargets.Add("tar_qingming");
        m_LoadTargets.Add("tar_yongliu");
        m_LoadTargets.Add("tar_youzi");
     
        m_LoadTargets.Add("tar_fanchuan");
        m_LoadTargets.Add("tar_sheji");
        m_LoadTargets.Add("tar_youyong");
        
        m_LoadTargets.Add("tar_feiji");
        m_LoadTargets.Add("tar_lunchuan");
        m_LoadTargets.Add("tar_mache");


    }

    public List<string> GetDatasets()
    {
       return m_LoadDatasets;
    }

    public List<string> GetTargets()
    {
        return m_LoadTargets;
    }

    /// <summary>
    /// Returns the stored flag only on Android; every other platform gets false.
    /// </summary>
    public bool CopyStreamingAssets()
    {
        //Only in Android will copy streamingassets to datapath
        if (Application.platform == RuntimePlatform.Android)
        {
            return m_CopyStreamingAssets;
        }

        return false;
    }

    /// <summary>
    /// With bEnalbe and bPause both true, the command goes to -2. With bEnalbe true and bPause
    /// false, it moves to 0 only from -2, so an earlier -3 stays until a paused enable first sets
    /// -2. With bEnalbe false it becomes -3. Example: disable gives -3, enable without pause keeps
    /// -3, enable with pause gives -2, and enable without pause then gives 0.
    /// </summary>
    public void SetARUICommandEnable(bool bEnalbe, bool bPause)
    {
        //Only remote UI will enable remote command
        //For HideUI, no ar ui
        if (m_HideUI) return;

        if (bEnalbe)
        {
            if (bPause)
            {
                m_ARUICommand = -2;
            }
            else
            {
                if (m_ARUICommand == -2)
                {
                    m_ARUICommand = 0;
                }
            }
        }
        else
        {
            if (!bEnalbe)
            {
                m_ARUICommand = -3;
            }
        }
    }

    public int ARUICommand
    {
        get { return m_ARUICommand; }
        // Assignments are dropped while the command is -2 or -3, so outside callers can change it
        // only after SetARUICommandEnable has moved it to 0.
        set
        {
            //Remote adjust is not allow, return.
            if (m_ARUICommand <= -2)
                return;

            //For HideUI, no ar ui
            if (m_HideUI) return;

            m_ARUICommand = value;
        }
    }

    /// <summary>
    /// Retrieves user info.
    /// </summary>
	public void RetrieveUserInfo()
	{
		// Passes m_UserInfo by reference to the static UserInfoManager, which reads and writes its
		// fields in place.
		UserInfo.UserInfoManager.RetrieveUserInfo (ref m_UserInfo);
	}

	/// <summary>
	/// Resets user info.
	/// </summary>
	public void ResetUserInfo()
	{
		UserInfo.UserInfoManager.ResetUserInfo (ref m_UserInfo);
	}
	
	/// <summary>
	/// Updates user info.
	/// </summary>
	public void UpdateUserInfo()
	{
		UserInfo.UserInfoManager.UpdateUserInfo(ref m_UserInfo);
	}

	/// <summary>
	/// Loads the activate info.
	/// </summary>
	public void LoadActivateInfo()
	{
		// The file-based activation methods reach m_ActivateInfo through the singleton themselves,
		// so nothing is passed here.
		ActivateInfo.ActivateInfoManager.LoadActivateInfo ();
	}

	/// <summary>
	/// Deletes the activate info.
	/// </summary>
	public void DeleteActivateInfo()
	{
		ActivateInfo.ActivateInfoManager.DeleteActivateInfo ();
	}

	/// <summary>
	/// Saves the activate info.
	/// </summary>
	public void SaveActivateInfo()
	{
		ActivateInfo.ActivateInfoManager.SaveActivateInfo ();
	}

    /// <summary>
    /// Writes and saves the value, then reads it back so the cached field matches storage.
    /// </summary>
    public void SetShowHelpState(int state)
    {
        PlayerPrefs.SetInt("ShowHelp", state);
        PlayerPrefs.Save();
        m_ShowHelpState = PlayerPrefs.GetInt("ShowHelp");
    }

    /// <summary>
    /// A missing key receives the given value; an existing value, even a different one, is kept and
    /// loaded instead.
    /// </summary>
    public void FirstSetShowHelpState(int state)
    {
        if (!PlayerPrefs.HasKey("ShowHelp"))
        {
            PlayerPrefs.SetInt("ShowHelp", state);
            PlayerPrefs.Save();
        }

        m_ShowHelpState = PlayerPrefs.GetInt("ShowHelp");
    }

    /// <summary>
    /// Re-reads storage on every call rather than trusting the cached field.
    /// </summary>
    public int GetShowHelpState()
    {
        m_ShowHelpState = PlayerPrefs.GetInt("ShowHelp");
        return m_ShowHelpState;
    }

    public void SetShowAIHelpState(int state)
    {
        PlayerPrefs.SetInt("ShowAIHelp", state);
        PlayerPrefs.Save();

        m_ShowAIHelpState = PlayerPrefs.GetInt("ShowAIHelp");
    }

    public void FirstSetShowAIHelpState(int state)
    {
        if (!PlayerPrefs.HasKey("ShowAIHelp"))
        {
            PlayerPrefs.SetInt("ShowAIHelp", state);
            PlayerPrefs.Save();
        }

        m_ShowAIHelpState = PlayerPrefs.GetInt("ShowAIHelp");
    }

    public int GetShowAIHelpState()
    {
        m_ShowAIHelpState = PlayerPrefs.GetInt("ShowAIHelp");
        return m_ShowAIHelpState;
    }

    public void SetProductHelpState(int state)
    {
        PlayerPrefs.SetInt("ProductHelp", state);
        PlayerPrefs.Save();

        m_ProductHelpState = PlayerPrefs.GetInt("ProductHelp");
    }

    public void FirstSetProductHelpState(int state)
    {
        if (!PlayerPrefs.HasKey("ProductHelp"))
        {
            PlayerPrefs.SetInt("ProductHelp", state);
            PlayerPrefs.Save();
        }

        m_ProductHelpState = PlayerPrefs.GetInt("ProductHelp");
    }

    public int GetProductHelpState()
    {
        m_ProductHelpState = PlayerPrefs.GetInt("ProductHelp");
        return m_ProductHelpState;
    }

    /// <summary>
    /// Each key is checked on its own, so a missing one gets its default while the stored ones keep
    /// their values.
    /// </summary>
    public void FirstSetControlSpeed(float panSpeed, float tiltSpeed, float distSpeed)
    {
        if (!PlayerPrefs.HasKey("PanSpeed"))
        {
            PlayerPrefs.SetFloat("PanSpeed", panSpeed);
            PlayerPrefs.Save();
        }
        m_PanSpeed = PlayerPrefs.GetFloat("PanSpeed");

        if (!PlayerPrefs.HasKey("TiltSpeed"))
        {
            PlayerPrefs.SetFloat("TiltSpeed", tiltSpeed);
            PlayerPrefs.Save();
        }
        m_TiltSpeed = PlayerPrefs.GetFloat("TiltSpeed");

        if (!PlayerPrefs.HasKey("DistSpeed"))
        {
            PlayerPrefs.SetFloat("DistSpeed", distSpeed);
            PlayerPrefs.Save();
        }
        m_DistSpeed = PlayerPrefs.GetFloat("DistSpeed");
    }

    public void SetPanSpeed(float panSpeed)
    {
        PlayerPrefs.SetFloat("PanSpeed", panSpeed);
        PlayerPrefs.Save();

        m_PanSpeed = PlayerPrefs.GetFloat("PanSpeed");
    }

    public float GetPanSpeed()
    {
        m_PanSpeed = PlayerPrefs.GetFloat("PanSpeed");
        return m_PanSpeed;
    }

    public void SetTiltSpeed(float tiltSpeed)
    {
        PlayerPrefs.SetFloat("TiltSpeed", tiltSpeed);
        PlayerPrefs.Save();

        m_TiltSpeed = PlayerPrefs.GetFloat("TiltSpeed");
    }

    public float GetTiltSpeed()
    {
        m_TiltSpeed = PlayerPrefs.GetFloat("TiltSpeed");
        return m_TiltSpeed;
    }

    public void SetDistSpeed(float distSpeed)
    {
        PlayerPrefs.SetFloat("DistSpeed", distSpeed);
        PlayerPrefs.Save();

        m_DistSpeed = PlayerPrefs.GetFloat("DistSpeed");
    }

    public float GetDistSpeed()
    {
        m_DistSpeed = PlayerPrefs.GetFloat("DistSpeed");
        return m_DistSpeed;
    }

    /// <summary>
    /// The index is stored as given, with no bounds check against m_Locales, which Awake fills with
    /// one entry at index 0.
    /// </summary>
    public void SetLocale(int locale)
    {
        PlayerPrefs.SetInt("Locale", locale);
        PlayerPrefs.Save();

        m_CurrentLocale = PlayerPrefs.GetInt("Locale");
    }

    public void FirstSetLocale(int locale)
    {
        if (!PlayerPrefs.HasKey("Locale"))
        {
            PlayerPrefs.SetInt("Locale", locale);
            PlayerPrefs.Save();
        }

        m_CurrentLocale = PlayerPrefs.GetInt("Locale");
    }

    public int GetLocale()
    {
        m_CurrentLocale = PlayerPrefs.GetInt("Locale");
        return m_CurrentLocale;
    }

    /// <summary>
    /// Rebuilds the shared target and dataset lists from the demo products when bTrial is true, or
    /// from the requested products otherwise. Both lists are cleared first, so they stay empty on a
    /// false return. A product missing from m_AllProductResSet, or with resource state NotDown,
    /// adds nothing. Each remaining product adds its target asset ids and dataset ids into sets,
    /// which removes duplicates. The method returns false when no target or no dataset remains.
    /// </summary>
    public bool GenProductLoadList(bool bTrial)
    {
        List<string> allDatasets = Singleton<Toolbox>.Instance.GetDatasets();
        List<string> allTargets = Singleton<Toolbox>.Instance.GetTargets();

        allDatasets.Clear();
        allTargets.Clear();

        List<int> productids = new List<int>();

        if(bTrial)
        {
            Singleton<Toolbox>.Instance.m_ProductInfoManager.GetAllDemoProduct(ref productids);
        }
        else
        {
            Singleton<Toolbox>.Instance.m_ProductInfoManager.GetAllRequestedProduct(ref productids);
        }

        HashSet<string> allTargetsName = new HashSet<string>();
        HashSet<string> allDatasetsID = new HashSet<string>();

        allTargetsName.Clear();
        allDatasetsID.Clear();

        for(int i = 0; i < productids.Count; i++)
        {
            if(Singleton<Toolbox>.Instance.m_AllProductResSet.ContainsKey(productids[i]))
            {
                ProductResSet prs = Singleton<Toolbox>.Instance.m_AllProductResSet[productids[i]];

                if(prs.GetProductStat() == ProductResSet.ResourceStat.NotDown)
                {
                    Debug.Log("----->ProductInfo:NotDown");
                    continue;
                }

                prs.AddAllTargetsAssetIDs(allTargetsName);
                prs.AddAllDatasetIDs(allDatasetsID);
            }
        }

        HashSet<string> mainPrefabNames = new HashSet<string>();
        List<string> removeTargetsName = new List<string>();

        mainPrefabNames.Clear();
        removeTargetsName.Clear();

        // Drops targets that have no asset info and keeps one target per main prefab name. For
        // example, if A and B share prefab P and C uses Q, whichever of A or B the set yields
        // first is kept along with C. Removals are collected in a list first because a HashSet
        // cannot be changed while it is being enumerated.
        foreach(string targetname in allTargetsName)
        {
            TargetAssetBundleInfo tabinfo = Singleton<Toolbox>.Instance.m_TargetAssetInfoManager.GetTargetAssetInfo(targetname);
            if(tabinfo == null)
            {
                removeTargetsName.Add(targetname);
                continue;
            }

            if(mainPrefabNames.Contains(tabinfo.m_MainPrefabName))
            {
                removeTargetsName.Add(targetname);
            }
            else
            {
                mainPrefabNames.Add(tabinfo.m_MainPrefabName);
            }
        }

        for(int i = 0; i < removeTargetsName.Count; i++)
        {
            allTargetsName.Remove(removeTargetsName[i]);
        }

        // Both lists need at least one entry; finding targets but no datasets still returns false
        // and leaves both lists empty.
        if(allTargetsName.Count < 1 || allDatasetsID.Count < 1)
        {
            return false;
        }

        foreach(string targetname in allTargetsName)
        {
            allTargets.Add(targetname);
        }

        foreach(string datasetid in allDatasetsID)
        {
            allDatasets.Add(datasetid);
        }

        return true;
    }

    /// <summary>
    /// Calls GetOrAddComponent on the singleton instance for type T and returns the result.
    /// </summary>
    public static T RegisterComponent<T>() where T : Component
    {
        return Toolbox.Instance.GetOrAddComponent<T>();
    }

}

/// <summary>
/// Detects a fast horizontal swipe by the first finger. Update records where and when a touch
/// began, and the first Moved frame that is fast enough sets the direction that GetMoveDirection
/// reports.
/// </summary>
public class TouchManager : MonoBehaviour 
{
    private bool m_bUserTouch;

    private bool m_bFirstFingerMove;
    private Vector2 m_firstFingerDownPos = Vector2.zero;
    private float m_firstFingerDownTime;

    public float m_moveSpeed = 200.0f;
    /// <summary>
    /// 0 means no swipe yet, 1 a leftward swipe, 2 a rightward swipe, and -1 a swipe already
    /// reported to a caller.
    /// </summary>
    private int m_moveDirection;

    public bool UserTouch 
    { 
        get {return m_bUserTouch;}
        set {m_bUserTouch = value;}
    }

    /// <summary>
    /// A positive direction is returned once and then set to -1, so each swipe is reported a single
    /// time. The value -1 also blocks further detection until the touch ends or a new one begins.
    /// </summary>
    public int GetMoveDirection()
    {
        int ret = m_moveDirection;

        if(m_moveDirection > 0)
        {
            m_moveDirection = -1;
        }

        return ret;
    }
	
	// Use this for initialization
	void Start () 
    {
        m_bUserTouch = true;

        m_bFirstFingerMove = false;
        m_moveDirection = 0;
        m_firstFingerDownTime = 0;
	}
	
	// Update is called once per frame
	void Update () 
	{
        // With UserTouch false the detector does nothing and keeps its current state.
        if(!m_bUserTouch)
        {
            return;
        }

        if(Input.touchCount > 0)
        {
            // The flag stops a second Began phase from restarting the timing while a touch is
            // already being tracked.
            if(Input.GetTouch(0).phase == TouchPhase.Began && !m_bFirstFingerMove)
            {
                m_bFirstFingerMove = true;
                
				m_firstFingerDownPos = Input.GetTouch (0).position;
                m_firstFingerDownTime = Time.time;

                m_moveDirection = 0;
            }

            if(Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                m_bFirstFingerMove = false;
                m_moveDirection = 0;
            }
            
            // The swipe is judged only while no direction is set, so the first Moved frame that is
            // fast enough decides it.
            if(m_bFirstFingerMove && m_moveDirection == 0)
            {
                if(Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    JudgeMoveDirection(Input.GetTouch(0).position, Time.time);
                }
            }

        }
	}

    /// <summary>
    /// Computes the average horizontal speed since touch-down in pixels per second. For example,
    /// 120 pixels in 0.5 s gives 240, above the default 200, so a rightward move sets 2. A slower
    /// move leaves the direction at 0, and the next Moved frame is tried again.
    /// </summary>
    private void JudgeMoveDirection(Vector2 curPos, float curTime)
    {
        float dPosX = curPos.x - m_firstFingerDownPos.x;
        float dTime = curTime - m_firstFingerDownTime;

		if (Mathf.Abs(dPosX) / dTime > m_moveSpeed)
        {
            m_moveDirection = (dPosX > 0.0f) ? 2 : 1;
        }
    }

}

/// <summary>
/// Routes JsonInterface calls to Json.NET's JsonConvert with default settings; Toolbox.m_Json holds
/// the instance that the activation code passes to LoadInfo and CreateActivateString.
/// </summary>
public class UnityJsonImplement : JsonInterface
{
    public UnityJsonImplement()
    {

    }

    public T DeserializeObject<T>(string str)
    {
        return JsonConvert.DeserializeObject<T>(str);
    }

    public string SerializeObject(object obj)
    {
        return JsonConvert.SerializeObject(obj);
    }
}

namespace ActivateInfo
{
	/// <summary>
	/// Activate info manager.
	/// </summary>
	public class ActivateInfoManager
	{
		
		public ActivateInfoManager()
		{

		}

		/// <summary>
		/// Returns Unity's SystemInfo.deviceUniqueIdentifier; user records compare against it to
		/// tell whether a stored login belongs to this device.
		/// </summary>
		public static string GetDeviceUUID()
		{
			string ret = string.Empty;
			
			ret = SystemInfo.deviceUniqueIdentifier;
			
			return ret;
		}

		private static string GetPlayerPrefKeyString(string key)
		{
			return PlayerPrefs.GetString (key, string.Empty);
		}

		/// <summary>
		/// Reads the "Activation" PlayerPrefs string; a missing or empty entry resets the object,
		/// and otherwise the string is parsed through m_Json.
		/// </summary>
		public static void RetrieveActivateInfo(ref ActivateInfoClass activateinfo)
		{
			string actinfo;

			actinfo = GetPlayerPrefKeyString ("Activation");

			if (string.IsNullOrEmpty (actinfo))
			{
				activateinfo.Reset ();
				return;
			}

            activateinfo.LoadInfo(actinfo, Singleton<Toolbox>.Instance.m_Json);
		}

		public static void RemoveActivateInfo()
		{
            Debug.Log("MoveActivation");
			PlayerPrefs.DeleteKey ("Activation");
			PlayerPrefs.Save ();
			
		}

		/// <summary>
		/// Resets the in-memory object as well as deleting the stored key.
		/// </summary>
		public static void RemoveActivateInfo(ref ActivateInfoClass activateinfo)
		{
            Debug.Log("MoveActivation1");
			activateinfo.Reset();

			PlayerPrefs.DeleteKey ("Activation");
			PlayerPrefs.Save ();
		}
		
		/// <summary>
		/// A null argument deletes the stored entry and returns false; any exception while building
		/// or storing the string also returns false.
		/// </summary>
		public static bool UpdateActivateInfo(ref ActivateInfoClass activateinfo)
		{
			if (activateinfo == null)
			{
				RemoveActivateInfo();
				return false;
			}

			try 
			{
                string actdata = activateinfo.CreateActivateString(Singleton<Toolbox>.Instance.m_Json);

				PlayerPrefs.SetString("Activation", actdata);
				PlayerPrefs.Save();

				return true;
			} 
			catch 
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the same string that UpdateActivateInfo would store, after logging the D member.
		/// </summary>
		public static string GetCryptStrForActivateInfo(ref ActivateInfoClass activateinfo)
		{
			
			Debug.Log("ActivateData:" + activateinfo.D);
            return activateinfo.CreateActivateString(Singleton<Toolbox>.Instance.m_Json);
		}

		/// <summary>
		/// Reads Data/Activate.dat under the persistent data path. A missing file resets
		/// m_ActivateInfo, and a file that LoadInfo rejects is deleted so the next load takes the
		/// reset path. The using block closes the stream before that delete runs.
		/// </summary>
		public static void LoadActivateInfo()
		{
			string activateinfofile = Application.persistentDataPath + "/Data/Activate.dat";
			
			//if activate info file is missing, use the default one
			if (!File.Exists (activateinfofile))
			{
                Singleton<Toolbox>.Instance.m_ActivateInfo.Reset();
				return;
			}
			
			bool bret = false;

            using (FileStream fs = new FileStream(activateinfofile, FileMode.Open, FileAccess.Read))
            {
                bret = Singleton<Toolbox>.Instance.m_ActivateInfo.LoadInfo(fs, Singleton<Toolbox>.Instance.m_Json);
            }
			
			//if the activate info file is invalid, remove file
			if (!bret)
			{
                File.Delete(activateinfofile);
			}
		}
		
		/// <summary>
		/// Resets the in-memory object first, then removes the file if it exists.
		/// </summary>
		public static void DeleteActivateInfo()
		{
			string activateinfofile = Application.persistentDataPath + "/Data/Activate.dat";
			Singleton<Toolbox>.Instance.m_ActivateInfo.Reset();
			
			//if activate info file is missing, we have nothing to do
			if (File.Exists (activateinfofile))
			{
                File.Delete(activateinfofile);
			}
		}
		
		/// <summary>
		/// CreateDirectory covers the first save, when the Data folder may not exist yet, and does
		/// nothing if the folder is already there.
		/// </summary>
		public static void SaveActivateInfo()
		{
			string activateinfofile = Application.persistentDataPath + "/Data/Activate.dat";
			
			//if activate info file exists, remove file and create new file
			if (File.Exists (activateinfofile))
			{
                File.Delete(activateinfofile);
			}
            Directory.CreateDirectory(Path.GetDirectoryName(activateinfofile));

            using (FileStream fs = new FileStream(activateinfofile, FileMode.Create, FileAccess.Write))
            {
                Singleton<Toolbox>.Instance.m_ActivateInfo.SaveActivateInfo(fs, Singleton<Toolbox>.Instance.m_Json);
            }
        }
		
	}
	
}

namespace UserInfo
{
	/// <summary>
	/// User info class.
	/// </summary>
	[Serializable]
	public class UserInfoClass
	{
		public string PhoneNumber;
		public string Password;
		public string NickName;
		public string DevID;
		
		/// <summary>
		/// Every field starts as an empty string rather than null, so the IsNullOrEmpty checks
		/// treat a new or reset object as having no login.
		/// </summary>
		public UserInfoClass()
		{
			PhoneNumber = string.Empty;
			Password = string.Empty;
			NickName = string.Empty;
			DevID = string.Empty;
		}

		/// <summary>
		/// Checks the user info valid.
		/// </summary>
		/// <returns>The user info valid.</returns>
		public int CheckUserInfoValid()
		{
			// Returns -1 when the phone or password is empty, and 0 when DevID differs from this
			// device's identifier, such as a record stored on another device or a DevID left
			// empty. Otherwise it returns 1.
			if (string.IsNullOrEmpty(PhoneNumber) || string.IsNullOrEmpty(Password))
			{
				return -1;
			}

			if (string.Compare(ActivateInfo.ActivateInfoManager.GetDeviceUUID(), DevID) != 0)
			{
				return 0;
			}

			return 1;
		}
		
		/// <summary>
		/// Reset this instance.
		/// </summary>
		public void Reset()
		{
			PhoneNumber = string.Empty;
			Password = string.Empty;
			NickName = string.Empty;
			DevID = string.Empty;
		}
	}
	
	/// <summary>
	/// User info manager.
	/// </summary>
	public class UserInfoManager
	{
        // results of CheckPasswordFormat: -1 length not 6..32, -2 not only letters and digits
        public const int PASSWORD_STATUS_BELOW_LIMIT = -1;
        public const int PASSWORD_STATUS_OVER_LIMIT = -2;

        public UserInfoManager()
        {

        }

        /// <summary>
        /// Decrypts the phone, password and device id in that order. If any of the three is
        /// missing, the whole object is reset and reading stops, so a partial record is never left
        /// behind. The nickname is stored as plain text and may be empty.
        /// </summary>
        public static void RetrieveUserInfo(ref UserInfoClass userinfo)
        {
            CryptClass temp = new CryptClass();
            string _str;

            _str = GetPlayerPrefKeyString("PhoneNumber");
            if (string.IsNullOrEmpty(_str))
            {
                userinfo.Reset();
                return;
            }
            userinfo.PhoneNumber = temp.DecryptStr(_str);

            _str = GetPlayerPrefKeyString("Password");
            if (string.IsNullOrEmpty(_str))
            {
                userinfo.Reset();
                return;
            }
            userinfo.Password = temp.DecryptStr(_str);

            _str = GetPlayerPrefKeyString("LoginDevID");
            if (string.IsNullOrEmpty(_str))
            {
                userinfo.Reset();
                return;
            }
            userinfo.DevID = temp.DecryptStr(_str);

            userinfo.NickName = GetPlayerPrefKeyString("NickName");
        }

        /// <summary>
        /// Removes the four stored keys without touching any object; the public overload also
        /// resets the object it is given.
        /// </summary>
        private static void ResetUserInfo()
        {
            PlayerPrefs.DeleteKey("PhoneNumber");
            PlayerPrefs.DeleteKey("Password");
            PlayerPrefs.DeleteKey("NickName");
            PlayerPrefs.DeleteKey("LoginDevID");
            PlayerPrefs.Save();
        }

        public static void ResetUserInfo(ref UserInfoClass info)
        {
            PlayerPrefs.DeleteKey("PhoneNumber");
            PlayerPrefs.DeleteKey("Password");
            PlayerPrefs.DeleteKey("NickName");
            PlayerPrefs.DeleteKey("LoginDevID");
            PlayerPrefs.Save();

            info.Reset();
        }

        /// <summary>
        /// Stamps DevID with the current device before storing, so CheckUserInfoValid returns 1 on
        /// this device afterwards; a null argument or any exception returns false.
        /// </summary>
        public static bool UpdateUserInfo(ref UserInfoClass info)
        {
            if (info == null)
                return false;
            try
            {
                info.DevID = ActivateInfo.ActivateInfoManager.GetDeviceUUID();

                CryptClass temp = new CryptClass();

                PlayerPrefs.SetString("PhoneNumber", temp.EncryptStr(info.PhoneNumber));
                PlayerPrefs.SetString("Password", temp.EncryptStr(info.Password));
                PlayerPrefs.SetString("NickName", info.NickName);
                PlayerPrefs.SetString("LoginDevID", temp.EncryptStr(info.DevID));
                PlayerPrefs.Save();

                return true;
            }
            catch
            {
                return false;
            }
        }

		private static string GetPlayerPrefKeyString(string key)
		{
			return PlayerPrefs.GetString (key, string.Empty);
		}

		/// <summary>
		/// Checks the phone number valid.
		/// </summary>
		/// <returns><c>true</c> if this instance is valid phone number the specified phone; otherwise, <c>false</c>.</returns>
		/// <param name="phone">Phone.</param>
		public static bool CheckPhoneNumberValid(string phone)
		{
			if (string.IsNullOrEmpty (phone))
			{
				return false;
			}

			// Accepts either a plus sign, a nonzero digit and 12 to 14 more digits, or exactly 11
			// digits; for example, "12345678901" passes while the ten-digit "1234567890" fails.
			System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex (@"^\+[1-9][0-9]{12,14}$|^[0-9]{11}$");
			
			return reg.IsMatch (phone);
		}

		/// <summary>
		/// Traces: "abc" gives -1 for length, "abc 123" gives -2 because of the space, and "abc123"
		/// gives 1. The length check runs first, so the regex's own 4 to 32 bound in practice only
		/// checks the characters.
		/// </summary>
		public static int CheckPasswordFormat(string pass)
		{

			if (string.IsNullOrEmpty (pass))
			{
				return -1;
			}

			if (pass.Length < 6 || pass.Length > 32)
			{
				return -1;
			}
			
			System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex (@"^[a-z0-9A-Z]{4,32}$");
			
			if (!reg.IsMatch (pass))
			{
				return -2;
			}
			
			return 1;
		}

	}
}
