using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hands out reflection render textures by index. Each index holds a camera's view mirrored in
/// one plane, rendered at most once a frame; a blur index picks the material the image is then
/// blitted through.
/// </summary>
public class ReflectRTGroup : MonoBehaviour
{
    /// <summary>
    /// Which side of the surface reflects: Up along the given up direction, Down against it.
    /// </summary>
    public enum ReflectFaceDir
    {
        Up = 0,
        Down = 1
    }

    public int m_TextureSize = 256;
    public int m_MaxRTCount = 4;
    public Material[] m_BlurMaterials;

    private class ReflectRT
    {
        public RenderTexture m_RT;
        public RenderTexture m_BlurRT;
        public Vector3 m_Pos;
        public Vector3 m_Normal = Vector3.up;
        public int m_RenderFrame = -1;
    }

    private List<ReflectRT> m_RTs = new List<ReflectRT>();
    private Camera m_ReflectCam;

    /// <summary>
    /// An index out of range gets the next free one, written back; null when all are taken.
    /// </summary>
    public Texture QueryFreeRT(ref int rtIndex, int blurIndex, ReflectFaceDir dir, Camera cam, Vector3 pos, Vector3 up)
    {
        if (rtIndex < 0 || rtIndex >= m_RTs.Count)
        {
            if (m_RTs.Count >= m_MaxRTCount)
                return null;
            m_RTs.Add(new ReflectRT());
            rtIndex = m_RTs.Count - 1;
        }
        return QueryRT(rtIndex, blurIndex, dir, cam, pos, up);
    }

    public Texture QueryRT(int rtIndex, int blurIndex, ReflectFaceDir dir, Camera cam, Vector3 pos, Vector3 up)
    {
        ReflectRT item = GetRT(rtIndex);
        if (item == null)
            return null;
        item.m_Pos = pos;
        item.m_Normal = (dir == ReflectFaceDir.Down ? -up : up).normalized;
        return RenderRT(item, blurIndex, cam);
    }

    /// <summary>
    /// Without updatePos the plane set by the last query stays; with it, the group's own plane is
    /// taken.
    /// </summary>
    public Texture QueryRT(int rtIndex, int blurIndex, ReflectFaceDir dir, Camera cam, bool updatePos)
    {
        if (updatePos)
            return QueryRT(rtIndex, blurIndex, dir, cam, transform.position, transform.up);
        ReflectRT item = GetRT(rtIndex);
        if (item == null)
            return null;
        return RenderRT(item, blurIndex, cam);
    }

    ReflectRT GetRT(int rtIndex)
    {
        if (rtIndex < 0 || rtIndex >= m_MaxRTCount)
            return null;
        while (m_RTs.Count <= rtIndex)
            m_RTs.Add(new ReflectRT());
        return m_RTs[rtIndex];
    }

    Texture RenderRT(ReflectRT item, int blurIndex, Camera cam)
    {
        bool bBlur = m_BlurMaterials != null && blurIndex >= 0 && blurIndex < m_BlurMaterials.Length;
        if (item.m_RT == null)
            item.m_RT = new RenderTexture(m_TextureSize, m_TextureSize, 16);
        if (cam != null && item.m_RenderFrame != Time.frameCount)
        {
            item.m_RenderFrame = Time.frameCount;
            if (m_ReflectCam == null)
            {
                GameObject camObj = new GameObject("ReflectCamera");
                camObj.transform.SetParent(transform, false);
                m_ReflectCam = camObj.AddComponent<Camera>();
                m_ReflectCam.enabled = false;
            }
            m_ReflectCam.CopyFrom(cam);
            m_ReflectCam.worldToCameraMatrix = cam.worldToCameraMatrix * ReflectionMatrix(item.m_Normal, -Vector3.Dot(item.m_Normal, item.m_Pos));
            m_ReflectCam.targetTexture = item.m_RT;
            // A mirrored view turns the triangles' winding round.
            GL.invertCulling = true;
            m_ReflectCam.Render();
            GL.invertCulling = false;
            if (bBlur)
            {
                if (item.m_BlurRT == null)
                    item.m_BlurRT = new RenderTexture(m_TextureSize, m_TextureSize, 0);
                Graphics.Blit(item.m_RT, item.m_BlurRT, m_BlurMaterials[blurIndex]);
            }
        }
        return (bBlur && item.m_BlurRT != null) ? item.m_BlurRT : item.m_RT;
    }

    /// <summary>
    /// Mirrors points in the plane n.x*x + n.y*y + n.z*z + d = 0 (n of unit length).
    /// </summary>
    static Matrix4x4 ReflectionMatrix(Vector3 n, float d)
    {
        Matrix4x4 m = Matrix4x4.identity;
        m.m00 = 1f - 2f * n.x * n.x; m.m01 = -2f * n.x * n.y; m.m02 = -2f * n.x * n.z; m.m03 = -2f * d * n.x;
        m.m10 = -2f * n.y * n.x; m.m11 = 1f - 2f * n.y * n.y; m.m12 = -2f * n.y * n.z; m.m13 = -2f * d * n.y;
        m.m20 = -2f * n.z * n.x; m.m21 = -2f * n.z * n.y; m.m22 = 1f - 2f * n.z * n.z; m.m23 = -2f * d * n.z;
        return m;
    }

    void OnDestroy()
    {
        foreach (ReflectRT item in m_RTs)
        {
            if (item.m_RT != null)
                Destroy(item.m_RT);
            if (item.m_BlurRT != null)
                Destroy(item.m_BlurRT);
        }
        m_RTs.Clear();
    }
}
