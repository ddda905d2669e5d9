/*
 * In Awake, before any Start runs, copies the shared helpers and managers held by the Toolbox
 * singleton into the ResourceTaskHelper on the same GameObject; without that component,
 * GetComponent returns null and the first assignment fails.
 */
using UnityEngine;
using ResourceManager;

public class ResourceHelperInitializer : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void Awake()
    {
        ResourceTaskHelper _taskHelper = GetComponent<ResourceTaskHelper>();
        _taskHelper.g_WebCallClass = Singleton<Toolbox>.Instance.m_WebCallHelper;
        _taskHelper.g_WebInfoCache = Singleton<Toolbox>.Instance.m_WebInfoDataCache;
        _taskHelper.g_TargetInfoManager = Singleton<Toolbox>.Instance.m_TargetAssetInfoManager;
        _taskHelper.g_DatasetInfoManager = Singleton<Toolbox>.Instance.m_DatasetInfoManager;
        _taskHelper.g_ModelInfoManager = Singleton<Toolbox>.Instance.m_ModelAssetInfoManager;
        _taskHelper.g_VideoInfoManager = Singleton<Toolbox>.Instance.m_VideoFileInfoManager;
        _taskHelper.g_ImageInfoManager = Singleton<Toolbox>.Instance.m_ImageResInfoManager;
        _taskHelper.g_Json = Singleton<Toolbox>.Instance.m_Json;
    }
}
