/*
 * Builds one description from a prefab's DescObjScript. It sets the background texture,
 * instantiates the buttons, panels and 3D model, and records every instance in m_CreatedObj so
 * DestroyDesc can remove them all. Panels are keyed by their m_ID. A button click with a matching
 * ID fades that panel in and the button group out, and CloseDescPanel does the reverse.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DescTemp3
{
public class DescShowManager : MonoBehaviour {
	public Fixed3DCameraScript m_3DCam;
	public FixedBGCameraScript m_BGCam;
	public GameObject m_ParentObj;
	public GameObject m_ButtonGroup;
	public DescButtonGroupScript m_DescButtonGroup;

	List<GameObject> m_CreatedObj=new List<GameObject>();
	Dictionary<int, DescPanelScript> m_DescPanels=new Dictionary<int, DescPanelScript>();

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void OnButtonClick(int butID){
		if (m_DescPanels.ContainsKey(butID)){
			m_DescPanels[butID].StartFadeIn();
			m_DescButtonGroup.StartFadeOut();
		}
	}

	//Init & DeInit Function 
	public void InitDesc(GameObject descobj){
		// descobj must not be null, so the ID behind it should be one that DescPrefabManager.HasID
		// accepts.
		DescObjScript objscript=descobj.GetComponent<DescObjScript>();		
		m_BGCam.SetBG(objscript.m_BGTexture);
		for(int i=0;i<objscript.m_Buttons.Length;i++){
			GameObject createdobj=Instantiate(objscript.m_Buttons[i]);
			createdobj.GetComponent<DescButtonScript>().Init(m_ButtonGroup,this);
			m_CreatedObj.Add(createdobj);
		}
		for(int i=0;i<objscript.m_DescPanels.Length;i++){
			GameObject createdobj=Instantiate(objscript.m_DescPanels[i]);
			DescPanelScript panelscript=createdobj.GetComponent<DescPanelScript>();
			panelscript.Init(m_ParentObj, this);
			m_CreatedObj.Add(createdobj);
			// A second panel with an m_ID already present makes Dictionary.Add throw.
			m_DescPanels.Add(panelscript.m_ID, panelscript);
		}
		m_DescButtonGroup.SetVis(true);
		GameObject modelObj=Instantiate(objscript.m_3DGameObj);
		// The model is parented under the 3D camera with an identity local transform, so it sits
		// at the camera's origin at unit scale.
		modelObj.transform.SetParent(m_3DCam.transform);
		modelObj.transform.localPosition=Vector3.zero;
		modelObj.transform.localRotation=Quaternion.identity;
		modelObj.transform.localScale=Vector3.one;
		m_CreatedObj.Add(modelObj);
		}

	public void DestroyDesc(){
		// Each panel releases its render texture and material before its object is destroyed.
		// Clearing the dictionary lets the next InitDesc add the same IDs again.
		foreach(KeyValuePair<int, DescPanelScript> pair in m_DescPanels){
			pair.Value.DeInit();
			}
		m_DescPanels.Clear();
		for(int i=0;i<m_CreatedObj.Count;i++){
			Destroy(m_CreatedObj[i]);
			}
		m_CreatedObj.Clear();
		}

	public void SetCamActive(bool bActive){
		m_3DCam.gameObject.SetActive(bActive);
		m_BGCam.gameObject.SetActive(bActive);
		}
		
	public void CloseDescPanel(int ID){
		if (m_DescPanels.ContainsKey(ID)){
			m_DescButtonGroup.StartFadeIn();
			m_DescPanels[ID].StartFadeOut();
			}
		}
}
}
