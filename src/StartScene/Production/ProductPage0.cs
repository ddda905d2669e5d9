/*
 * Loading page of the product screens that shows a cropped background and a spinning icon. When it
 * gets an intent with action 1, which ProductPageRoot sends after sliding in, it runs the download
 * manager and tree manager setup coroutines one after another. It then replaces itself in the
 * parent page stack. Fades drive a CanvasGroup whose alpha follows m_MovingCurve over m_AnimTime
 * seconds. Input stays off until a fade-in finishes or the page regains focus.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using Vuforia;
using StartScene.Menger;
using WebServices;

namespace StartScene.Production
{

	public class ProductPage0 : PageBaseClass
	{
		private CanvasGroup m_CanvasGroup;
		public AnimationCurve m_MovingCurve;
		public float m_AnimTime = 0.5f;
		private PageStackManager m_ParentPageManager;
		public ProductTreeManager m_ProductTreeManager;
		public ProductDownloadManager m_ProductManager;
		public Texture2D m_BGSourceImg;
		public Material m_CropMaterial;
		public RectTransform m_AnimRectTrans;
		private RawImage m_BGPanalImg;

		public override int GetPageID(){
			return 0;
		}

		public override void OnInFocus ()
		{
			UnFreezeUI ();
		}

		public override void OnLostFocus ()
		{
			FreezeUI ();
		}

		public override void ShowPage(){
			gameObject.SetActive (true);
			ResetVars ();
			// Restores full opacity, because a finished fade-out leaves alpha at 0.
			GetComponent<CanvasGroup> ().alpha = 1.0f;
            GetComponent<CanvasGroup>().interactable = true;

			m_ShowState = SHOW_STATE_SHOW;
		}

		public override void ClosePage(){
			GetComponent<CanvasGroup> ().interactable = false;
			gameObject.SetActive (false);

			m_ShowState = SHOW_STATE_HIDE;
		}

		public override void StartFadeIn(System.Action endAction){
			gameObject.SetActive (true);
			StartCoroutine (FadeInCoroutine (endAction));

			m_ShowState = SHOW_STATE_SHOW;
		}	

		public override void StartFadeOut(System.Action endAction){
			StartCoroutine (FadeOutCoroutine (endAction));

			m_ShowState = SHOW_STATE_HIDE;
		}

		public override void SetIntent(System.Object obj){
			
			ProductPageIntent intent = obj as ProductPageIntent;
			if (intent != null && intent.m_ActionID == 1) {
				Debug.Log ("Startup Func");
				StartCoroutine (WaitCoroutine ());
			}

		} 

		void Awake(){
			m_CanvasGroup = GetComponent<CanvasGroup> ();
			// The page stack manager must sit on the direct parent object, since WaitCoroutine
			// calls ReplacePage through it.
			m_ParentPageManager = transform.parent.gameObject.GetComponent <PageStackManager>();
			m_BGPanalImg = GetComponent<RawImage> ();
		}

        void Start ()
		{
			
			Vector4 scalevec = Vector4.zero;
			scalevec.w = 0f; scalevec.z = 0f; scalevec.y = 1.0f; scalevec.x = 1.0f;
			// Crop factors for the background: the axis on which the image is proportionally
			// larger than the screen gets a factor below 1, and the other axis stays 1. Example: a
			// 1920x1080 screen (1.78) and a 2048x1024 image (2.0) give x = 1.78/2.0 ≈ 0.89; a 4:3
			// image (1.33) gives y = 1.33/1.78 = 0.75.
			float screenaspect = System.Convert.ToSingle (Screen.width) / System.Convert.ToSingle (Screen.height);
			if (m_BGSourceImg != null) {
				float imgaspect = System.Convert.ToSingle (m_BGSourceImg.width) / System.Convert.ToSingle (m_BGSourceImg.height);
				if (imgaspect > screenaspect) {
					scalevec.x = (screenaspect / imgaspect);
				}
				else {
					scalevec.y = (imgaspect / screenaspect);
				}
				m_CropMaterial.SetVector ("_UVScale", scalevec);

				m_BGPanalImg.material = m_CropMaterial;
				m_BGPanalImg.texture = m_BGSourceImg;
			}

		}

		// Update is called once per frame
		void Update ()
		{
			// Scaled by frame time, so the icon turns one full revolution per second at any frame
			// rate.
			m_AnimRectTrans.Rotate (0, 0, 360 * Time.deltaTime);
		}

		void ResetVars(){
			
		}

		void FreezeUI(){

			if (m_CanvasGroup == null) {
				m_CanvasGroup = GetComponent<CanvasGroup> ();
			}

			m_CanvasGroup.interactable = false;
		}

		void UnFreezeUI(){
			
			if (m_CanvasGroup == null) {
				m_CanvasGroup = GetComponent<CanvasGroup> ();
			}

			m_CanvasGroup.interactable = true;
		}

		IEnumerator WaitCoroutine(){
			// Each yield waits for the previous coroutine to complete, so the four setup steps run
			// strictly in this order before any category view is built.
			yield return StartCoroutine(m_ProductManager.UpdateAllProductImgRes());
			yield return StartCoroutine(m_ProductTreeManager.InitLogicObjects ());
			yield return StartCoroutine(m_ProductManager.RefreshAllNodeStats ());
			yield return StartCoroutine(m_ProductManager.ReinitResRef ());

			m_ProductTreeManager.InitCategoryViews (1);
			// The 1 passed here is the ID that ProductPage1 reports from GetPageID.
			m_ParentPageManager.ReplacePage (1, 1, null);
		}

		IEnumerator FadeInCoroutine(System.Action afterAction){

			m_CanvasGroup.interactable = false;
			ResetVars ();

			float startTime = Time.time;
			float ratio = 0;
			float curvevalue = 0;

			m_CanvasGroup.alpha = 0f; 
			// With m_AnimTime at 0 the loop is skipped and the final alpha and interactable values
			// apply at once.
			while (Time.time < (startTime + m_AnimTime)) {
				ratio = (Time.time - startTime) / m_AnimTime;
				curvevalue = m_MovingCurve.Evaluate (ratio);
				m_CanvasGroup.alpha = curvevalue;
				yield return 0;
			}

			ratio = 1;
			m_CanvasGroup.alpha = 1.0f;
			m_CanvasGroup.interactable = true;
			if (afterAction != null) {
				afterAction ();
			}
		}

		IEnumerator FadeOutCoroutine(System.Action afterAction){
			
			float startTime = Time.time;
			m_CanvasGroup.interactable = false;
			float ratio = 0;
			float curvevalue = 0;
			m_CanvasGroup.alpha = 1.0f;
			while (Time.time < (startTime + m_AnimTime)) {
				ratio = (Time.time - startTime) / m_AnimTime;
				curvevalue = m_MovingCurve.Evaluate (ratio);
				curvevalue = 1.0f - curvevalue;
				m_CanvasGroup.alpha = curvevalue;
				yield return 0;
			}

			m_CanvasGroup.alpha = 0f;

			// The callback runs while the object is still active; the object is deactivated only
			// afterwards.
			if (afterAction != null) {
				afterAction ();
			}

			gameObject.SetActive (false);
		}

	}

}
