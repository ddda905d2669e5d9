/*
 * Drives a description template: it picks the object to describe, shows or hides its background,
 * topic buttons and 3D view, and chains their animations. A fade-in runs as a background slide,
 * then a fade of the side buttons, then MyActionFadeIn, which sets up the render camera and starts
 * the 3D image fade with the caller's end action. A fade-out runs the other way: image first, then
 * MyActionFadeOut tears down the camera and starts the background slide, which ends with the
 * caller's action. ShowDesc and CloseDesc do the same setup and teardown without animation.
 */
using UnityEngine;
using UnityEngine.UI;
using AliveWithAR;
namespace DescTemp1
{
public class DescCanvasScript : BaseDescSceneClass
{
		private DescBGScript m_BGScript;
		public Button m_CloseBut;

		public GameObject m_Desc3DImage;
		private Desc3DImageScript m_Desc3DImgScript;
		public GameObject m_Desc3DCameraObj;
		private DescCameraScript m_DescCameraScript;
		private DescPrefabManager m_DescPrefabManager;
		
		private DescSceneDispatcher m_ParentDispatcher;
		
		private int m_DescObjID=-1;

		private CanvasGroup m_CanvasGroup;
		// Use this for initialization
		void Awake()
		{
			m_BGScript=GetComponent<DescBGScript>();
			m_Desc3DImgScript=m_Desc3DImage.GetComponent<Desc3DImageScript>();
			m_DescCameraScript=m_Desc3DCameraObj.GetComponent<DescCameraScript>();
			m_DescPrefabManager=GetComponent<DescPrefabManager>();
			// The parent object must carry the dispatcher that the close button asks to close the
			// scene.
			m_ParentDispatcher=transform.parent.gameObject.GetComponent<DescSceneDispatcher>();

			m_CloseBut.onClick.AddListener(OnCloseButClick);
			m_CanvasGroup=GetComponent<CanvasGroup>();
		}
		void Start()
		{
			
		}
		
		// Update is called once per frame
		void Update()
		{
			
		}


		public override int GetID () 
		{
			return 1;
		}
		public override bool IsDescObjValid(int ID)
		{
			return m_DescPrefabManager.HasID(ID);
		}
		public override void ProcessTouchs(Touch[] touchs)
		{
			m_DescCameraScript.ProcessTouchInputs(touchs);
		}
		public override void SetDescObjID(int ID)
		{
			m_DescObjID=ID;
			// Set this before showing, since the background passes the topic names to the side
			// panel when it comes into view; an ID unknown to the prefab manager throws a
			// KeyNotFoundException here, which IsDescObjValid can check for first.
			m_BGScript.SetTopicNames(m_DescPrefabManager.GetTopicNames(ID));
		}
		public override void ShowDesc()
		{
			m_Desc3DCameraObj.SetActive(true);
			m_DescCameraScript.EnableEvent();
			m_Desc3DImage.SetActive(true);
			Rect screenRect=m_Desc3DImgScript.GetScreenRect();
			// The render texture takes the whole-pixel size of the image's screen rect, and that
			// same rect is passed as the camera's input rect.
			m_DescCameraScript.SetRTSize(System.Convert.ToInt32(screenRect.width),
			                             System.Convert.ToInt32(screenRect.height));
			m_DescCameraScript.SetInputRect(m_Desc3DImgScript.GetScreenRect());
			m_Desc3DImgScript.SetRT(m_DescCameraScript.m_RT);

			// Topic 0's model is shown first; a null result, from an unknown ID or an object with
			// no topics, leaves the camera's current object as it was.
			GameObject descPrefab=m_DescPrefabManager.GetDescPrefab(m_DescObjID, 0);
			if(descPrefab!=null)
			{
				m_DescCameraScript.SetGameObject(descPrefab);
			}
			

			m_BGScript.ShowBG();
			m_Desc3DImgScript.SetAlpha(1.0f);
		}
		public override void CloseDesc()
		{
			m_BGScript.HideBG();
			m_Desc3DImgScript.SetAlpha(0.0f);
			
			m_DescCameraScript.DisableEvent();
			m_DescPrefabManager.CleanAllCreatedObjs();
			m_Desc3DCameraObj.SetActive(false);
			m_Desc3DImage.SetActive(false);
		}
		public override void StartFadeIn(System.Action beginAction, System.Action endAction)
		{
			// The end action goes to the 3D image, the last step of the fade-in chain, and the
			// background gets MyActionFadeIn, which the side panel runs once its buttons have
			// faded in.
			m_Desc3DImgScript.m_ActionAfterAnim=endAction;
			m_BGScript.m_ActionAfterAnim=MyActionFadeIn;
			if(beginAction!=null)
				beginAction();
			m_BGScript.StartFadeIn();
		}
		public override void StartFadeOut(System.Action beginAction, System.Action endAction)
		{
			// For fade-out the image fades first and hands over to MyActionFadeOut, and the
			// background, which slides last, runs the caller's end action.
			m_BGScript.m_ActionAfterAnim=endAction;
			m_Desc3DImgScript.m_ActionAfterAnim=MyActionFadeOut;
			if(beginAction!=null)
				beginAction();
			m_Desc3DImgScript.StartFadeOut();
		}

		void MyActionFadeOut()
		{
			m_DescCameraScript.DisableEvent();
			m_DescPrefabManager.CleanAllCreatedObjs();
			m_Desc3DCameraObj.SetActive(false);
			m_Desc3DImage.SetActive(false);
			m_BGScript.StartFadeOut();
		}
		void MyActionFadeIn()
		{
			m_Desc3DCameraObj.SetActive(true);
			m_DescCameraScript.EnableEvent();
			m_Desc3DImage.SetActive(true);
			Rect screenRect=m_Desc3DImgScript.GetScreenRect();
			m_DescCameraScript.SetUseRT(true);
			m_DescCameraScript.SetRTSize(System.Convert.ToInt32(screenRect.width),
			                             System.Convert.ToInt32(screenRect.height));
			m_DescCameraScript.SetInputRect(m_Desc3DImgScript.GetScreenRect());
			m_Desc3DImgScript.SetRT(m_DescCameraScript.m_RT);

			GameObject descPrefab=m_DescPrefabManager.GetDescPrefab(m_DescObjID, 0);
			if(descPrefab!=null)
			{
				m_DescCameraScript.SetGameObject(descPrefab);
			}
			m_Desc3DImgScript.StartFadeIn();
		}
		public void OnDescButtonClick(int buttonid)
		{
			// Button i is topic i: its model takes the place of the one shown.
			GameObject descPrefab=m_DescPrefabManager.GetDescPrefab(m_DescObjID, buttonid);
			if(descPrefab!=null)
			{
				m_DescCameraScript.SetGameObject(descPrefab);
			}
		}
		void OnCloseButClick()
		{
			m_ParentDispatcher.CloseDescScene();
		}

		public override void SetTemplateActive(bool bActive)
		{
			if(bActive)
			{
				m_CanvasGroup.blocksRaycasts=true;
			}
			else
			{
				m_CanvasGroup.blocksRaycasts = false;
			}
		}
}
}
