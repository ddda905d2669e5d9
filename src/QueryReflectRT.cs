/*
 * Just before its renderer is drawn, asks a ReflectRTGroup found by name for a reflection texture
 * for the current camera. It then sets that texture as _ReflectionTex on each shared material that
 * has the property. A static flag shared by all instances makes any call that arrives during
 * another query return at once.
 */
using UnityEngine;

public class QueryReflectRT : MonoBehaviour {

    public ReflectRTGroup.ReflectFaceDir m_FaceDirection;
    public bool m_UpdatePos;
    private static bool s_InsideRendering = false;
    private ReflectRTGroup m_ReflectRTGroup;

    public bool m_QueryFreeReflectIndex;
    public int m_ReflectRTIndex;
    public int m_ReflectBlurIndex;
    public string m_ReflectGroupName;

    public int m_UpDirOverride;
    public int m_OverrideRenderQueue = -1;
    void Awake()
    {
    }

    // Use this for initialization
    void Start () {
        if (m_ReflectRTGroup == null)
	    {
            // GameObject.Find only sees active objects, so an active object with exactly this name
            // must exist at Start.
            m_ReflectRTGroup = GameObject.Find(m_ReflectGroupName).GetComponent<ReflectRTGroup>();
	    }    
	}
	
	// Update is called once per frame
	void Update () {
	}

    void LateUpdate()
    {
    }

    Vector3 GetUpDir()
    {
        Vector3 up = transform.up;
        // Values 1 and -1 select forward and back, 2 and -2 select right and left; any other value
        // keeps transform.up.
        if (m_UpDirOverride == 1)
        {
            up = transform.forward;
        }
        else if (m_UpDirOverride == -1)
        {
            up = transform.forward * -1;
        }
        else if (m_UpDirOverride == 2)
        {
            up = transform.right;
        }
        else if (m_UpDirOverride == -2)
        {
            up = transform.right * -1;
        }

        return up;
    }

    void OnWillRenderObject()
    {
        if (!enabled || !GetComponent<Renderer>() || !GetComponent<Renderer>().enabled)
            return;

        if (s_InsideRendering)
            return;
        s_InsideRendering = true;

        Texture reflection = null;
        // The free-index query takes the index by ref, so the group can write the chosen index
        // back into m_ReflectRTIndex.
        if (m_QueryFreeReflectIndex)
            reflection = m_ReflectRTGroup.QueryFreeRT(ref m_ReflectRTIndex, m_ReflectBlurIndex, m_FaceDirection, Camera.current, transform.position, GetUpDir());
        else if (m_UpdatePos)
            reflection = m_ReflectRTGroup.QueryRT(m_ReflectRTIndex, m_ReflectBlurIndex, m_FaceDirection, Camera.current, transform.position, GetUpDir());
        else
            reflection = m_ReflectRTGroup.QueryRT(m_ReflectRTIndex, m_ReflectBlurIndex, m_FaceDirection, Camera.current, false);
        if (reflection != null)
        {
            Material[] materials = GetComponent<Renderer>().sharedMaterials;
            foreach (Material mat in materials)
            {
                // Only values above 100 override, so the default -1 leaves render queues alone.
                // Because these are shared materials, every renderer using them sees the change.
                if(m_OverrideRenderQueue > 100)
                    mat.renderQueue = m_OverrideRenderQueue;
                if (mat.HasProperty("_ReflectionTex"))
                    mat.SetTexture("_ReflectionTex", reflection);
            }
        }

        s_InsideRendering = false;

    }
}
