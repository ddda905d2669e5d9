/*
 * Provides the first instruction page, a full-screen button whose background image is cropped to
 * the screen's aspect ratio and which slides in and out horizontally. Start computes the page
 * width for a height of m_ScreenHeight and the UV scale passed to the crop material. The fades
 * slide the RectTransform between -m_ScreenWidth and 0 along m_MovingCurve. A click calls
 * ReplacePage on the parent PageStackManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;
using System;

namespace DescTempStartUp 
{
public class InstructionPage1 : PageBaseClass {
	public Texture2D m_BGSourceImg;
	public Material m_CropMaterial;
	private RawImage m_BGPanalImg;
	public AnimationCurve m_MovingCurve;
	private DescSceneInstructionClass m_ParentClass;
	private PageStackManager m_ParentPageStack;
	private float m_PosY;
	public float m_AnimTime=0.4f;
	/// <summary>
	/// m_ScreenWidth is recomputed in Start, so its initial value only matters before Start runs.
	/// </summary>
	float m_ScreenHeight=722f; 
	float m_ScreenWidth=1284f;

	public override int GetPageID(){
		return 0;
	}

	// Use this for initialization
	void Awake(){
		// Both components must be on the direct parent object.
		m_ParentClass=transform.parent.gameObject.GetComponent<DescSceneInstructionClass>();
		m_ParentPageStack=transform.parent.gameObject.GetComponent<PageStackManager>();

	}

	void Start () {
		//1st adapt the UI
		float screenasp=(float)Screen.width/Screen.height;
		// The longer side is divided by the shorter one, so the aspect is always at least 1. For
		// example, 1920×1080 and 1080×1920 both give 1920×722/1080 ≈ 1283.56, rounded up to 1284.
		if (Screen.width<Screen.height){
			m_ScreenWidth=Convert.ToSingle(Screen.height)*m_ScreenHeight;
			m_ScreenWidth=Mathf.Ceil(m_ScreenWidth/Convert.ToSingle(Screen.width));
			screenasp=1/screenasp;
		}
		else{
			m_ScreenWidth=Convert.ToSingle(Screen.width)*m_ScreenHeight;
			m_ScreenWidth=Mathf.Ceil(m_ScreenWidth/Convert.ToSingle(Screen.height));
		}
		//2nd Fit the aspect ratio
		m_BGPanalImg=GetComponent<RawImage>();
		Vector4 uvscale=Vector4.zero;
		uvscale.w=0;
		uvscale.z=0;
		uvscale.y=1;
		uvscale.x=1;
	
		if (m_BGSourceImg!=null){
			float imgasp=Convert.ToSingle(m_BGSourceImg.width)/Convert.ToSingle(m_BGSourceImg.height);
			// With a 2048×1024 image (aspect 2) and a 16:9 screen (about 1.778), x becomes about
			// 0.889 and y stays 1. A narrower image shrinks y instead.
			if(imgasp>screenasp){
				uvscale.x=screenasp/imgasp;	
			}
			else{
				uvscale.y=imgasp/screenasp;	
			}
			m_CropMaterial.SetVector("_UVScale",uvscale);
			m_BGPanalImg.material=m_CropMaterial;
			m_BGPanalImg.texture=m_BGSourceImg;
		}
		//Registe Button Event
		GetComponent<Button>().onClick.RemoveAllListeners();
		GetComponent<Button>().onClick.AddListener(OnNextPageButtonClick);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	//Animation Part
	public override void OnInFocus(){
		GetComponent<CanvasGroup>().interactable=true;
	}

	public override void OnLostFocus(){
		GetComponent<CanvasGroup>().interactable=false;
	}

	public override void ShowPage(){
		gameObject.SetActive(true);
		GetComponent<CanvasGroup>().interactable=true;
		m_ShowState=SHOW_STATE_SHOW;
	}

	public override void ClosePage(){
		GetComponent<CanvasGroup>().interactable=false;
		gameObject.SetActive(false);
		m_ShowState=SHOW_STATE_HIDE;
	}
	
	/// <summary>
	/// m_ShowState changes immediately, before the slide finishes.
	/// </summary>
	public override void StartFadeIn( Action endAction){
		gameObject.SetActive(true);
		StartCoroutine(FadeInCoroutine(endAction));
		m_ShowState=SHOW_STATE_SHOW;		
	}

	public override void StartFadeOut(Action endAction){
		StartCoroutine(FadeOutCoroutine(endAction));
		m_ShowState=SHOW_STATE_HIDE;
	}

	IEnumerator FadeInCoroutine(Action afterAction){
		GetComponent<CanvasGroup>().interactable=false;
		float startTime=Time.time;
		float ratio=0;
		float curvevalue=0;
		RectTransform recttran=GetComponent<RectTransform>();
		// The page starts one page width off to the left. Its position is -(1 - curve) × width, so
		// with a width of 1284 and a curve value of 0.75 it sits at -321.
		recttran.localPosition=new Vector3(-m_ScreenWidth,m_PosY,0);
		while(Time.time<startTime+m_AnimTime){
			ratio=(Time.time-startTime)/m_AnimTime;
			curvevalue=m_MovingCurve.Evaluate(ratio);
			curvevalue=1-curvevalue;
			curvevalue*=m_ScreenWidth;
			recttran.localPosition=new Vector3(-curvevalue,m_PosY,0);
			yield return 0;
		}
		ratio=1;
		recttran.localPosition=new Vector3(0,m_PosY,0);
		// Input is enabled only after the page has reached 0, and then afterAction runs.
		GetComponent<CanvasGroup>().interactable=true;
		if (afterAction!=null){
			afterAction();
			}
		yield break;
	}

	IEnumerator FadeOutCoroutine(Action afterAction){
		float startTime=Time.time;
		GetComponent<CanvasGroup>().interactable=false;
		float ratio=0;
		float curvevalue=0;
		RectTransform recttran=GetComponent<RectTransform>();
		recttran.localPosition=new Vector3(0,m_PosY,0);
		while(Time.time<startTime+m_AnimTime){
			ratio=(Time.time-startTime)/m_AnimTime;
			curvevalue=m_MovingCurve.Evaluate(ratio);
			curvevalue*=m_ScreenWidth;
			// The position is -curve × width, so the page moves left until it lies fully
			// off-screen.
			recttran.localPosition=new Vector3(-curvevalue,m_PosY,0);
			yield return 0;
		}
		recttran.localPosition=new Vector3(-m_ScreenWidth,m_PosY,0);
		if (afterAction!=null){
			afterAction();
			}
		// The object is deactivated after afterAction runs.
		gameObject.SetActive(false);
		yield break;
	}

	void OnNextPageButtonClick(){
		m_ParentPageStack.ReplacePage(1,1);
	}

	void OnCloseButtonClick(){
		m_ParentClass.OnCloseButClick();
	}

} 
}
