/*
 * Defines the intent passed between start-scene pages and implements the animated main menu page.
 * Awake wires the five buttons to handlers that replace, push or pop pages on the root
 * PageStackManager. StartFadeIn and StartFadeOut slide the start, setting and instruction groups
 * between hidden and shown positions along m_FadeCurve, and Update spins the setting button and
 * its shadow while the menu is shown. The start button asks Toolbox to build a product load list
 * and, if that succeeds, pops this page with an intent asking for a scene transition.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

namespace StartScene
{
    public class MainPageButtonIntent
    {
        /// <summary>
        /// The defaults mean no request: page ID 0, no transit (-1, since MainPageBG tests for
        /// values above 0), empty strings and no return intent.
        /// </summary>
        public MainPageButtonIntent()
        {
            m_PhoneNumber = string.Empty;
            m_StartButtonPageID = 0;
            m_TransitState = -1;
            m_DisplayStr = string.Empty;

            m_PopType = 0;
            m_ReturnIntent = null;
        }

        public int m_StartButtonPageID;
        public string m_PhoneNumber;
        /// <summary>
        /// Scene status to transit to; only values above 0 start a transition in
        /// MainPageBG.SetIntent.
        /// </summary>
        public int m_TransitState;

        public string m_DisplayStr;

        public int m_PopType;

        public System.Object m_ReturnIntent;
    }

    public class MainPageButton : PageBaseClass {

        public Button m_StartButton;
        public Button m_SettingButton;
        public Button m_InstructionButton;
        public Button m_ProductButton;
        public Button m_AboutButton;

        public RectTransform m_SettingButtonShadow;

        public RectTransform m_StartRootRT;
        public RectTransform m_SettingRootRT;
        public RectTransform m_ShadowRT;

        public RectTransform m_StartShadowRT;
        public RectTransform m_SettingShadowRT;

        public float m_FadeTime = 0.6f;
        /// <summary>
        /// Each Vector4 packs two 2D values: x, y for the hidden state and z, w for the shown
        /// state. When applied as a scale, z is always set to 0.
        /// </summary>
        public Vector4 m_StartRootRTScale;
        public Vector4 m_StartRootRTPos;
        public Vector4 m_SettingRootRTPos;

        /// <summary>
        /// Uses the same hidden xy / shown zw layout for the instruction button's local position.
        /// </summary>
        public Vector4 m_InstructionPos;

        public AnimationCurve m_FadeCurve;

        private RectTransform m_InstructionRootRT;

        private PageStackManager m_ParentPageManager;

        private CanvasGroup m_CanvasGroup;

        /// <summary>
        /// Turned on once the menu is fully shown and off as soon as a fade-out starts, so the
        /// button stops spinning while it slides out.
        /// </summary>
        private bool m_bSettingButtonRotate = false;
        //------------------------
        // func
        //------------------------
        public override int GetPageID() {
            return PAGE_INDEX.MAIN_START_SCENE_BUTTON;
        }

        /// <summary>
        /// Focus only toggles interaction; visibility and animation are unchanged.
        /// </summary>
        public override void OnInFocus() {
            EnableButton();

        }

        public override void OnLostFocus() {
            DisableButton();
        }

        /// <summary>
        /// Shows at once and skips the slide-in, so the groups keep whatever positions they last
        /// had.
        /// </summary>
        public override void ShowPage() {
            gameObject.SetActive(true);

            GetComponent<CanvasGroup>().interactable = true;
            GetComponent<CanvasGroup>().alpha = 1.0f;

            m_ShowState = SHOW_STATE_SHOW;
            m_bSettingButtonRotate = true;
            
        }
        /// <summary>
        /// Unlike FadeOutCoroutine, this leaves the group positions as they are.
        /// </summary>
        public override void ClosePage() {

            GetComponent<CanvasGroup>().interactable = false;
            GetComponent<CanvasGroup>().alpha = 0.0f;

            gameObject.SetActive(false);
            m_ShowState = SHOW_STATE_HIDE;
            m_bSettingButtonRotate = false;
        }
        public override void StartFadeIn(System.Action endAction) {
           gameObject.SetActive(true);
           StartCoroutine(FadeInCoroutine(endAction));
           m_ShowState = SHOW_STATE_SHOW;
        }
        public override void StartFadeOut(System.Action endAction) {

            StartCoroutine(FadeOutCoroutine(endAction));


            m_ShowState = SHOW_STATE_HIDE;
        }
        public override void SetIntent(System.Object obj) {
              MainPageButtonIntent objIntent = obj as MainPageButtonIntent;
              if (objIntent != null)
              {
                // Only the welcome page's ID causes a page replacement here; other IDs are ignored.
                if (objIntent.m_StartButtonPageID == (int)SCENE_STATUS.STATUS_LOGIN_PAGE)
                {
                    m_ParentPageManager.ReplacePage(objIntent.m_StartButtonPageID);
                }
              }
        }

        void Awake()
        {
            m_ParentPageManager = transform.root.gameObject.GetComponent<PageStackManager>();

            // RemoveAllListeners clears listeners added from script, so each button ends up with
            // exactly one runtime handler from this page.
            m_StartButton.onClick.RemoveAllListeners();
            m_StartButton.onClick.AddListener(OnStartButClick);

            m_SettingButton.onClick.RemoveAllListeners();
            m_SettingButton.onClick.AddListener(OpenOption);

            m_InstructionButton.onClick.RemoveAllListeners();
            m_InstructionButton.onClick.AddListener(OpenInstruction);

            m_ProductButton.onClick.RemoveAllListeners();
            m_ProductButton.onClick.AddListener(OpenProduct);

            m_AboutButton.onClick.RemoveAllListeners();
            m_AboutButton.onClick.AddListener(OpenAbout);

            // The instruction button itself is moved by the fades, so its RectTransform is cached
            // here.
            m_InstructionRootRT = m_InstructionButton.GetComponent<RectTransform>();

            m_CanvasGroup = GetComponent<CanvasGroup>();

        }

        void Start() {
        }

        void Update() {

            if(m_bSettingButtonRotate)
            {
                // Turns 90 degrees per second about z, scaled by frame time so the speed does not
                // depend on frame rate; the shadow turns by the same amount so the two stay
                // aligned.
                m_SettingButton.GetComponent<RectTransform>().Rotate(-Vector3.forward * Time.deltaTime * 90);
                m_SettingButtonShadow.Rotate(-Vector3.forward * Time.deltaTime * 90);
            }
        }

        void OnStartButClick()
        {
            // If the list cannot be built, the click does nothing and the buttons stay enabled.
            var result = Singleton<Toolbox>.Instance.GenProductLoadList(false);
            Debug.Log(result);

            if(result)
            {
                // Disabled first so a second click cannot pop the page again while the transition
                // starts.
                DisableButton();
                MainPageButtonIntent intent = new MainPageButtonIntent();
                intent.m_TransitState = (int)SCENE_STATUS.STATUS_MAIN;

                // The transit intent is handed on with the pop; MainPageBG.SetIntent is one shown
                // receiver that acts on an m_TransitState above 0.
                m_ParentPageManager.PopPage(intent);
                
            }
        }

        void OpenOption()
        {
            // Replaces the menu rather than pushing over it, so the menu leaves the stack.
            m_ParentPageManager.ReplacePage(PAGE_INDEX.MAIN_START_SCENE_BUTTON_OPTION);
        }

        void OpenInstruction()
        {
            // Pushed over the menu, which stays on the stack underneath.
            m_ParentPageManager.PushPage(PAGE_INDEX.INSTRUCTIONS);
        }

        // The about panel (root page 14) opens over the menu as the guide does, and pops itself.
        void OpenAbout()
        {
            m_ParentPageManager.PushPage(14);
        }

        // The product screens replace the menu; ProductPageRoot.CloseProductPage replaces them with it again.
        void OpenProduct()
        {
            m_ParentPageManager.ReplacePage(12);
        }

        void DisableButton()
        {
            GetComponent<CanvasGroup>().interactable = false;
        }

        void EnableButton()
        {
            GetComponent<CanvasGroup>().interactable = true;
        }

        private IEnumerator FadeInCoroutine(System.Action afteraction)
        {
            Debug.Log("FadeIn");
            // Input stays blocked until the slide-in ends; alpha is set to 1 at once because only
            // position and scale animate.
            m_CanvasGroup.interactable = false;
            m_CanvasGroup.alpha = 1.0f;

            float starttime = Time.time;
            float ratio = 0.0f;
            float curvevalue = 0.0f;

            Vector3 startRootHidePos = new Vector3(m_StartRootRTPos.x, m_StartRootRTPos.y, 0.0f);
            Vector3 startRootShowPos = new Vector3(m_StartRootRTPos.z, m_StartRootRTPos.w, 0.0f);
            Vector3 settingRootHidePos = new Vector3(m_SettingRootRTPos.x, m_SettingRootRTPos.y, 0.0f);
            Vector3 settingRootShowPos = new Vector3(m_SettingRootRTPos.z, m_SettingRootRTPos.w, 0.0f);

            Vector3 instructionRootHidePos = new Vector3(m_InstructionPos.x, m_InstructionPos.y, 0.0f);
            Vector3 instructionRootShowPos = new Vector3(m_InstructionPos.z, m_InstructionPos.w, 0.0f);
            Vector3 startRootHideScale = new Vector3(m_StartRootRTScale.x, m_StartRootRTScale.y, 0.0f);
            Vector3 startRootShowScale = new Vector3(m_StartRootRTScale.z, m_StartRootRTScale.w, 0.0f);

            // Snaps to the hidden layout first so the slide always starts from the same place.
            m_StartRootRT.localPosition = startRootHidePos;
            m_SettingRootRT.localPosition = settingRootHidePos;
            m_InstructionRootRT.localPosition = instructionRootHidePos;
            m_StartRootRT.localScale = startRootHideScale;
            



            // ratio goes from 0 toward 1 over m_FadeTime seconds. Example: with m_FadeTime 0.6 and
            // a linear curve, the groups are halfway 0.3 s in.
            while (Time.time - starttime < m_FadeTime)
            {
                ratio = (Time.time - starttime) / m_FadeTime;
                curvevalue = m_FadeCurve.Evaluate(ratio);

                m_StartRootRT.localPosition = Vector3.Lerp(startRootHidePos, startRootShowPos, curvevalue);
                m_SettingRootRT.localPosition = Vector3.Lerp(settingRootHidePos, settingRootShowPos, curvevalue);
                m_InstructionRootRT.localPosition = Vector3.Lerp(instructionRootHidePos, instructionRootShowPos, curvevalue);

                m_StartRootRT.localScale = Vector3.Lerp(startRootHideScale, startRootShowScale, curvevalue);

                yield return null;
            }

            // Snaps to the exact shown layout, since the last frame's ratio stays below 1.
            m_StartRootRT.localPosition = startRootShowPos;
            m_SettingRootRT.localPosition = settingRootShowPos;
            m_InstructionRootRT.localPosition = instructionRootShowPos;
            m_StartRootRT.localScale = startRootShowScale;
            
            m_CanvasGroup.interactable = true;
            m_bSettingButtonRotate = true;

            if (afteraction != null)
                afteraction();
        }

        private IEnumerator FadeOutCoroutine(System.Action afteraction)
        {
            // Blocked before anything moves so no button can fire mid-slide.
            m_CanvasGroup.interactable = false;
            m_bSettingButtonRotate = false;

            float starttime = Time.time;
            float ratio = 0.0f;
            float curvevalue = 0.0f;

            Vector3 startRootHidePos = new Vector3(m_StartRootRTPos.x, m_StartRootRTPos.y, 0.0f);
            Vector3 startRootShowPos = new Vector3(m_StartRootRTPos.z, m_StartRootRTPos.w, 0.0f);
            Vector3 settingRootHidePos = new Vector3(m_SettingRootRTPos.x, m_SettingRootRTPos.y, 0.0f);
            Vector3 settingRootShowPos = new Vector3(m_SettingRootRTPos.z, m_SettingRootRTPos.w, 0.0f);

            Vector3 instructionRootHidePos = new Vector3(m_InstructionPos.x, m_InstructionPos.y, 0.0f);
            Vector3 instructionRootShowPos = new Vector3(m_InstructionPos.z, m_InstructionPos.w, 0.0f);
            Vector3 startRootHideScale = new Vector3(m_StartRootRTScale.x, m_StartRootRTScale.y, 0.0f);
            Vector3 startRootShowScale = new Vector3(m_StartRootRTScale.z, m_StartRootRTScale.w, 0.0f);

            while (Time.time - starttime < m_FadeTime)
            {
                ratio = (Time.time - starttime) / m_FadeTime;
                curvevalue = m_FadeCurve.Evaluate(ratio);
                // Inverting the curve lets the same hidden-to-shown Lerp run backwards, from shown
                // to hidden.
                curvevalue =  1.0f - curvevalue;

                m_StartRootRT.localPosition = Vector3.Lerp(startRootHidePos, startRootShowPos, curvevalue);
                m_SettingRootRT.localPosition = Vector3.Lerp(settingRootHidePos, settingRootShowPos, curvevalue);
                m_InstructionRootRT.localPosition = Vector3.Lerp(instructionRootHidePos, instructionRootShowPos, curvevalue);
                m_StartRootRT.localScale = Vector3.Lerp(startRootHideScale, startRootShowScale, curvevalue);

                yield return null;
            }

            m_StartRootRT.localPosition = startRootHidePos;
            m_SettingRootRT.localPosition = settingRootHidePos;
            m_InstructionRootRT.localPosition = instructionRootHidePos;
            m_StartRootRT.localScale = startRootHideScale;

            // Alpha drops only at the end; during the slide the menu stays fully opaque.
            m_CanvasGroup.alpha = 0.0f;

            // The callback runs before the object is deactivated.
            if (afteraction != null)
                afteraction();

            gameObject.SetActive(false);
        }
    }
}
