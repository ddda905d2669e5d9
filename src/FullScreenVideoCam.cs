/*
 * Copies the AR camera's position, rotation, world scale and field of view onto this camera every
 * frame, so both cameras render from the same viewpoint.
 */
using UnityEngine;
using UnityEngine.UI;

public class FullScreenVideoCam : MonoBehaviour
{
	[SerializeField] private Camera m_ARCamera;
	private Camera m_VideoCamera;
	// Use this for initialization
	void Awake () {
		m_VideoCamera = GetComponent<Camera> ();
	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		this.ResetTransInfo ();
	}

	private void ResetTransInfo()
	{
		transform.position = m_ARCamera.transform.position;
		transform.rotation = m_ARCamera.transform.rotation;
		transform.localScale = m_ARCamera.transform.lossyScale;
		m_VideoCamera.fieldOfView = m_ARCamera.fieldOfView;
	}
}
