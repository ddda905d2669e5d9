/*
 * Hosts the sign-in flow as one page of the root PageStackManager and owns a nested
 * PageStackManager for its sub-pages. Showing or fading in clears that nested stack and pushes the
 * sign-in sub-page with the intent saved by SetIntent, so SetIntent has to come first for the
 * intent to reach it. Sub-pages end the flow through Close_Sucess, Close_Failed or Close_SignUp,
 * each of which navigates the root stack. Its fades change CanvasGroup alpha along m_MovingCurve
 * instead of sliding.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace StartScene.SignIn
{
    public class SignInPageRoot : PageBaseClass
    {
        public AnimationCurve m_MovingCurve;
        public float m_AnimTime = 0.4f;

        private PageStackManager m_ParentPageManager;
        private PageStackManager m_CurrentPageManager;
        private SigninPageIntent m_StartIntent;

        // page ids of this root's sub-page stack
        public enum SigninMessage
        {
            /// <summary>
            /// GetSMSPage answers to id 1, the value of SIGNUP, and its Next button opens
            /// CHANGEPASSWORD.
            /// </summary>
            SIGNINPAGE = 0,
            SIGNUP = 1,
            CHANGEPASSWORD = 2,
        }

        // MessageTable ids of the forgotten-password page
        public enum MessageList
        {
            /// <summary>
            /// -4 and 301 match the message ids that the sign-in and SMS pages look up for result
            /// codes -4 and -1.
            /// </summary>
            WAITING = 0,
            NOT_RESPONSE = -4,
            FAILED = -1,
            PASSWORD_OVER_LIMIT = 202,
            PASSWORD_NOT_SAME = 204,
            RESET_PASS_FAILED = 301,
            RESET_PASS_SUCCESS = 404,
        }

        #region inherited

        public override int GetPageID()
        {
            return PAGE_INDEX.SIGN_IN;
        }
        public override void OnInFocus()
        {
        }
        public override void OnLostFocus()
        {
        }
        public override void ShowPage()
        {
            // The nested stack is cleared before the push, so reopening does not leave old
            // sub-pages under the new sign-in page.
            GetComponent<PageStackManager>().ClearAllPage();
            GetComponent<PageStackManager>().PushPage((int)SigninMessage.SIGNINPAGE, 1, m_StartIntent);
            gameObject.SetActive(true);
            m_ShowState = SHOW_STATE_SHOW;
        }
        public override void ClosePage()
        {
            GetComponent<PageStackManager>().ClearAllPage();
            gameObject.SetActive(false);
            m_ShowState = SHOW_STATE_HIDE;
        }
        public override void StartFadeIn(System.Action endAction)
        {
            gameObject.SetActive(true);
            StartCoroutine(FadeInCoroutine(endAction));
            m_ShowState = SHOW_STATE_SHOW;
        }
        public override void StartFadeOut(System.Action endAction)
        {
            StartCoroutine(FadeOutCoroutine(endAction));
            m_ShowState = SHOW_STATE_HIDE;
        }

        public override void SetIntent(object obj)
        {
            m_StartIntent = obj as SigninPageIntent;
        }

        #endregion

        #region monobehavior

        private void Awake()
        {
            // Uses transform.root, so this object has to sit under the top-level object that
            // carries the main page stack.
            m_ParentPageManager = this.transform.root.gameObject.GetComponent<PageStackManager>();
            m_CurrentPageManager = GetComponent<PageStackManager>();
        }

        private void Start()
        {
        }

        void Update()
        {
        }

        #endregion

        // callback or api
        #region api

        public void Close_Sucess()
        {
            // Replaces the whole sign-in flow in the root stack with the main start-scene button
            // page and tells it which button page to start on.
            MainPageButtonIntent T_intent = new MainPageButtonIntent();
            T_intent.m_StartButtonPageID = PAGE_INDEX.MAIN_START_SCENE_BUTTON;
            m_ParentPageManager.ReplacePage(PAGE_INDEX.MAIN_START_SCENE_BUTTON, 1, T_intent);
        }

        public void Close_Failed()
        {
            // The failure path goes back to the welcome page, using the SCENE_STATUS value cast to
            // int as the page id.
            m_ParentPageManager.ReplacePage((int)SCENE_STATUS.STATUS_WELCOME_PAGE, 1);
        }

        public void Close_SignUp()
        {
            // Pops this page from the root stack and gives the page below an intent that names
            // SIGN_UP as its start button page.
            MainPageButtonIntent T_intent = new MainPageButtonIntent();
            T_intent.m_StartButtonPageID = PAGE_INDEX.SIGN_UP;
            m_ParentPageManager.PopPage(T_intent);
        }
        #endregion
        // callback or api end

        private IEnumerator FadeInCoroutine(System.Action afteraction)
        {
            // Fades alpha in along the curve and pushes the sign-in sub-page once 40% of
            // m_AnimTime has passed, 0.16 s with the default 0.4 s, so the sub-page's own entrance
            // overlaps this fade.
            Debug.Log("Begin Transit");
            m_CurrentPageManager.ClearAllPage();

            CanvasGroup canvasgroup = this.GetComponent<CanvasGroup>();
            float startTime = Time.time;
            float ratio = 0.0f;
            float curvevalue = 0.0f;
            canvasgroup.alpha = 0.0f;
            bool bStartSubPage = false;
            while (Time.time < startTime + m_AnimTime)
            {
                if (Time.time > (startTime + 0.4f*m_AnimTime) && !bStartSubPage)
                {
                    bStartSubPage = true;
                    m_CurrentPageManager.PushPage((int)SigninMessage.SIGNINPAGE, 0, m_StartIntent);
                }
                ratio = (Time.time - startTime) / m_AnimTime;
                curvevalue = m_MovingCurve.Evaluate(ratio);
                canvasgroup.alpha = curvevalue;
                yield return null;
            }

            // If no frame inside the loop passed the 40% mark, the sub-page is pushed here, so it
            // is pushed exactly once.
            if (!bStartSubPage)
            {
                bStartSubPage = true;
                m_CurrentPageManager.PushPage((int)SigninMessage.SIGNINPAGE, 0, m_StartIntent);
            }
            ratio = 1.0f;
            canvasgroup.alpha = 1.0f;

            if (afteraction != null)
                afteraction.Invoke();
        }

        private IEnumerator FadeOutCoroutine(System.Action afteraction)
        {
            CanvasGroup canvasgroup = this.GetComponent<CanvasGroup>();
            float startTime = Time.time;
            float ratio = 0.0f;
            float curvevalue = 0.0f;
            canvasgroup.alpha = 1.0f;
            while (Time.time < startTime + m_AnimTime)
            {
                ratio = (Time.time - startTime) / m_AnimTime;
                curvevalue = m_MovingCurve.Evaluate(ratio);
                // Alpha is 1 minus the curve, mirroring the fade-in; the object is deactivated
                // only after afteraction runs.
                canvasgroup.alpha = 1.0f - curvevalue;
                yield return 0;
            }

            ratio = 1.0f;
            canvasgroup.alpha = 0.0f;

            if (afteraction != null)
                afteraction.Invoke();

            gameObject.SetActive(false);
        }
    }
}
