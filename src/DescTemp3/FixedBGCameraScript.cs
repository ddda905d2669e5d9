using UnityEngine;

namespace DescTemp3
{
/// <summary>
/// Holds the plane whose material shows the description background.
/// </summary>
public class FixedBGCameraScript : MonoBehaviour {
	public GameObject m_BGPlane;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetRT(RenderTexture RT){
	}
	
	public void SetBG(Texture bg){
		// Renderer.material gives this renderer its own material instance, so other users of the
		// shared material keep their texture.
		m_BGPlane.GetComponent<Renderer>().material.mainTexture=bg;
		}

}
}
