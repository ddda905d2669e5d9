/*
 * Puts a texture on the shared material of this object's own Renderer. Init must run first,
 * because SetTexture does nothing until Init has looked the renderer up.
 */
using UnityEngine;
using Vuforia;


public class BaseSetRTClass:MonoBehaviour
{
    protected Renderer m_Renderer;


    void Awake()
    {
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public virtual void Init()
    {
        m_Renderer = GetComponent<Renderer>();
    }

    public virtual void DeInit()
    {
    }

    public virtual void SetTexture(Texture tex, float asp, bool useAlpha)
    {
        // The base version ignores asp and useAlpha.
        if (m_Renderer != null)
            m_Renderer.sharedMaterial.mainTexture = tex;
    }

    public virtual void ChangeRoot(int type, Camera camera)
    {
    }

    public virtual void UpdateTransform(Vector3 offset, float scaleValue)
    {
        return;
    }
}
