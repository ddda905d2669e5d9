/*
 * Shows a spinning indicator while startup work runs, then hands the screen to the next page.
 * Passing an IntroMoviePageIntent to SetIntent starts WaitCoroutine. That coroutine waits a fifth
 * of m_ShowTime, then runs the StartupTaskClass steps on this object one after another. When they
 * finish, it replaces this page in the root page stack with the welcome page or the main start
 * page, depending on the user-info check. Focus changes and the fades switch the CanvasGroup
 * between interactable and frozen. The fades move its alpha along m_MovingCurve over m_AnimTime.
 */
using UnityEngine;
using System.Collections;

namespace StartScene
{
	/// <summary>
	/// Startup page that spins an indicator, runs the startup tasks, then replaces itself with
	/// the welcome page or the main menu.
	/// </summary>
	public class StartupWaitingPage : PageBaseClass {
		public float m_AnimTime = 0.5f;
		/// <summary>
		/// Only used divided by 5 as the first wait in WaitCoroutine, so the default of 5 gives a 1
		/// s pause.
		/// </summary>
		public float m_ShowTime = 5.0f;
		public AnimationCurve m_MovingCurve;
		public RectTransform m_AnimRectTrans;

		private CanvasGroup m_CanvasGroup;
		/// <summary>
		/// Taken from this same GameObject in Awake; it supplies every startup step.
		/// </summary>
		private StartupTaskClass m_StartUpClass;

		private  PageStackManager m_ParentPageManager;

		public override int GetPageID(){
			return 11; //Startup waitpage
		}
		
		public override void OnInFocus(){
			UnFreezeUI ();
		}
		
		public override void OnLostFocus(){
			FreezeUI ();
		}
		
		public override void ShowPage(){
			gameObject.SetActive(true);

			ResetVars();

			GetComponent<CanvasGroup>().interactable = true;
			m_ShowState = SHOW_STATE_SHOW;
		}
		
		public override void ClosePage(){
			GetComponent<CanvasGroup>().interactable = false;
			gameObject.SetActive(false);
			m_ShowState = SHOW_STATE_HIDE;
		}
		
		public override void StartFadeIn(System.Action endAction)
		{
			gameObject.SetActive(true);
			
			StartCoroutine(FadeInCoroutine(endAction));
			m_ShowState = SHOW_STATE_SHOW;
		}
		
		public override void StartFadeOut(System.Action endAction){
			StartCoroutine( FadeOutCoroutine(endAction));
			m_ShowState = SHOW_STATE_HIDE;
		}

        public override void SetIntent(System.Object obj)
        {
            // Only an IntroMoviePageIntent starts the startup sequence; null or any other object
            // does nothing.
            IntroMoviePageIntent intro = obj as IntroMoviePageIntent;
            if (intro != null)
            {
                Debug.Log("Startup Func");
                StartCoroutine(WaitCoroutine(m_ShowTime));
            }
        }

		void Awake(){
			m_CanvasGroup = GetComponent<CanvasGroup>();
			m_StartUpClass = GetComponent<StartupTaskClass>();

			m_ParentPageManager = transform.root.gameObject.GetComponent<PageStackManager>();
		}
		
		void Start () {
		}

		void Update () {
			// 360 degrees times the frame time turns the indicator once per second around Z,
			// whatever the frame rate.
			m_AnimRectTrans.Rotate(new Vector3(0,0, 360 * Time.deltaTime));
		}
		
		void ResetVars(){
		}
		
		void FreezeUI(){
			// The CanvasGroup is fetched here if it is not yet cached, since focus calls can come
			// before Awake runs on an object that has not been active.
			if( m_CanvasGroup == null )
			{
				m_CanvasGroup = GetComponent<CanvasGroup>();
			}
			m_CanvasGroup.interactable = false;
		}
		void UnFreezeUI(){
			if( m_CanvasGroup == null )
			{
				m_CanvasGroup = GetComponent<CanvasGroup>();
			}
			m_CanvasGroup.interactable = true;
		}

		IEnumerator WaitCoroutine(float time)
		{
			float ctime = Time.time;
			// The first wait is a fifth of m_ShowTime, so 5 gives 1 s before any task starts.
			yield return new WaitForSeconds(time/5);

			// Each yield on StartCoroutine waits for that task to finish before the next begins,
			// so the steps keep this order. PrepairProductInfo and GenProductLoadList run
			// synchronously between them.
			yield return StartCoroutine( m_StartUpClass.LoadLocalInfos());
			yield return StartCoroutine( m_StartUpClass.UpdatePrepackLocalFileInfos());
			yield return StartCoroutine( m_StartUpClass.SyncUserInfos());
			yield return StartCoroutine( m_StartUpClass.SyncActivateInfos());
			yield return StartCoroutine( m_StartUpClass.UpdateProductInfos());
			m_StartUpClass.PrepairProductInfo();
			yield return StartCoroutine( m_StartUpClass.CreateProductResSets());
			yield return StartCoroutine( m_StartUpClass.SyncAllTargetsInfos());
			yield return StartCoroutine( m_StartUpClass.SyncAllDataset_ModelInfos());
			yield return StartCoroutine( m_StartUpClass.SyncAllVideoInfos());
			yield return StartCoroutine( m_StartUpClass.GenProductStat());
			yield return StartCoroutine( m_StartUpClass.ClearWideFiles());
			m_StartUpClass.GenProductLoadList(false);
			
			// A value below 1 means the user info is not valid, so the user is sent to the welcome
			// page instead of the main menu.
			int userstat = Singleton<Toolbox>.Instance.m_UserInfo.CheckUserInfoValid();
			if(  userstat < 1)
			{
				// The welcome page gets no intent.
				m_ParentPageManager.ReplacePage((int)SCENE_STATUS.STATUS_WELCOME_PAGE, 0, null);
			}else
			{
				m_ParentPageManager.ReplacePage(PAGE_INDEX.MAIN_START_SCENE_BUTTON, 0);
			}
		}

		IEnumerator FadeInCoroutine( System.Action afterAction)
		{
			// Input stays blocked during the fade and is turned back on only after alpha reaches
			// 1.
			m_CanvasGroup.interactable = false;
			ResetVars();


			float startTime = Time.time;
			
			float ratio = 0.0f;
			float curvevalue = 0.0f;
			m_CanvasGroup.alpha = 0.0f;
			
			while (Time.time < startTime + m_AnimTime)
			{
				// With m_AnimTime 0.5, a frame 0.25 s in evaluates the curve at 0.5.
				ratio = (Time.time - startTime) / m_AnimTime;
				curvevalue = m_MovingCurve.Evaluate(ratio);
				
				m_CanvasGroup.alpha = curvevalue;
				
				yield return 0;
			}
			
			ratio = 1.0f;
			m_CanvasGroup.alpha = 1.0f;
			m_CanvasGroup.interactable = true;
			
			if( afterAction != null )
			{
				afterAction();
			}
		}
		
		IEnumerator FadeOutCoroutine(System.Action afterAction)       
		{
			float startTime = Time.time;

			// Input is blocked for the whole fade-out; ClosePage and ShowPage set it again later.
			m_CanvasGroup.interactable = false;
			
			float ratio = 0.0f;
			float curvevalue = 0.0f;
			m_CanvasGroup.alpha = 1.0f;
			
			while (Time.time < startTime + m_AnimTime)
			{
				ratio = (Time.time - startTime) / m_AnimTime;
				curvevalue = m_MovingCurve.Evaluate(ratio);
				// The curve is inverted, so the page goes from opaque to clear.
				curvevalue = 1.0f - curvevalue;
				m_CanvasGroup.alpha = curvevalue;
				
				yield return 0;
			}
			
			m_CanvasGroup.alpha = 0.0f;
			
			if( afterAction != null )
			{
				afterAction();
			}
			
			// The object is deactivated only after the callback has run.
			gameObject.SetActive(false);
		}

		//end of StartupWatingPage Class
	}
}
