/*
 * Plays a sprite-sheet flipbook on the renderer's shared material, so every object using that
 * material animates together. Each frame, time becomes a fractional frame index, the current and
 * next frames become tile offsets, and the shader receives both plus the blend between them. Start
 * must run first to cache property IDs and tile size.
 */
using UnityEngine;

public class TileAnimScript : MonoBehaviour {

	Renderer m_Renderer;
	int m_OffsetID1;
	int m_OffsetID2;
	int m_BlendID;
	float m_Blend;
	public float m_AnimSpeed = 0.3f;
	public int m_TileX = 1;
	public int m_TileY = 1;
	public int m_RenderQueueOverride = -1;
	
	Vector4 m_Offset1 = Vector4.zero;
	Vector4 m_Offset2 = Vector4.zero;
	
	float m_TileXf = 1.0f;
	float m_TileYf = 1.0f;
	
	// Use this for initialization
	void Start () {
		m_Renderer = GetComponent<Renderer>();
		m_OffsetID1 = Shader.PropertyToID("_UVOffset1");
		m_OffsetID2 = Shader.PropertyToID("_UVOffset2");
		m_BlendID = Shader.PropertyToID("_BlendValue");
		
		m_TileXf = System.Convert.ToSingle(m_TileX);
		m_TileYf = System.Convert.ToSingle(m_TileY);
		
		m_Offset1.z = 1.0f/m_TileXf;
		m_Offset1.w = 1.0f/m_TileYf;
		m_Offset2.z = m_Offset1.z;
		m_Offset2.w = m_Offset1.w;
	}
	
	// Update is called once per frame
	void Update () {
		CalculateAnimValue(Time.time);
		m_Renderer.sharedMaterial.SetVector(m_OffsetID1, m_Offset1);
		m_Renderer.sharedMaterial.SetVector(m_OffsetID2, m_Offset2);
		m_Renderer.sharedMaterial.SetFloat(m_BlendID, m_Blend);
		
		if (m_RenderQueueOverride > 0)
		{
			m_Renderer.sharedMaterial.renderQueue = m_RenderQueueOverride;
		}
	}
	
	void CalculateAnimValue(float time)
	{
		float percent = time*m_AnimSpeed;
		percent -= Mathf.Floor(percent);
		// Scaling by just under the tile count keeps the frame below the count; with 2x2 tiles,
		// 0.6 gives 2.3994, so frame 2 and blend 0.3994.
		percent *= (m_TileXf*m_TileYf)-0.001f;
		m_Blend = percent - Mathf.Floor(percent);
		percent -= m_Blend;
		CalculateUVOffset(ref m_Offset1, percent);
		percent++;
		CalculateUVOffset(ref m_Offset2, percent);
	}
	
	void CalculateUVOffset(ref Vector4 inout, float frameindex)
	{
		// Wraps the next frame past the last tile back to the first.
		for (; frameindex >= m_TileXf*m_TileYf; frameindex -= m_TileXf*m_TileYf)
		{
			
		}
		
		while (frameindex < 0)
		{
			frameindex += m_TileXf*m_TileYf;
		}
		
		// The row is the frame divided by the column count, and the column is the remainder; frame
		// 2 with 2 columns gives offset (0, 0.5).
		float yind = frameindex/m_TileXf;
		float xind = yind - Mathf.Floor(yind);
		xind *= m_TileXf;
		yind = Mathf.Floor(yind);
		if (yind < 0) yind = 0;
		
		inout.x = xind * inout.z;
		inout.y = yind * inout.w;
	}
}
