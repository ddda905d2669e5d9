/*
 * Runs the sign-up agreement page as one page of a parent PageStackManager: the page shows, hides,
 * fades in or fades out when the stack asks, and clicking anywhere on it pops it off that stack.
 * Fades work on the page's CanvasGroup alpha, driven by m_MovingCurve over m_AnimTime seconds.
 * Input is blocked while a fade runs. The optional callback runs once the fade has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace StartScene.SignUp
{
    public class AgreementPage : PageBaseClass
    {
        /// <summary>
        /// Sampled at the elapsed fraction of m_AnimTime, from 0 to 1, and used as alpha directly
        /// when fading in and as one minus its value when fading out, so a curve from 0 to 1 gives
        /// a full fade both ways.
        /// </summary>
        public AnimationCurve m_MovingCurve;
        public float m_AnimTime = 0.4f;
        private CanvasGroup m_CanvasGroup;
        private PageStackManager m_ParentPageStack;

        public override int GetPageID()
        {
            return (int)SignUpPage.AGREEMENT_VALUE;
        }

        public override void OnInFocus()
        {
            GetComponent<CanvasGroup>().interactable = true;
        }
        public override void OnLostFocus()
        {
            GetComponent<CanvasGroup>().interactable = false;
        }
        public override void ShowPage()
        {
            GetComponent<CanvasGroup>().alpha = 1;
            GetComponent<CanvasGroup>().interactable = true;
            gameObject.SetActive(true);
            m_ShowState = SHOW_STATE_SHOW;
        }
        public override void ClosePage()
        {
            GetComponent<CanvasGroup>().alpha = 0;
            GetComponent<CanvasGroup>().interactable = false;

            gameObject.SetActive(false);
            m_ShowState = SHOW_STATE_HIDE;
        }
        public override void StartFadeIn(System.Action endAction)
        {
            gameObject.SetActive(true);
            StartCoroutine(FadeinCoroutine(endAction));
            // m_ShowState changes as soon as the fade starts, not when the coroutine finishes.
            m_ShowState = SHOW_STATE_SHOW;
        }
        public override void StartFadeOut(System.Action endAction)
        {
            StartCoroutine(FadeoutCoroutine(endAction));
            m_ShowState = SHOW_STATE_HIDE;
        }
        void Awake()
        {
            m_CanvasGroup = GetComponent<CanvasGroup>();
            // Needs the parent object to carry a PageStackManager; CloseWindow pops the page
            // through it.
            m_ParentPageStack = transform.parent.gameObject.GetComponent<PageStackManager>();
        }
        // Use this for initialization
        void Start()
        {
            // The page's own Button covers the page, so a click anywhere on it closes the
            // agreement. Old listeners are removed first so a second Start cannot add a duplicate.
            GetComponent<Button>().onClick.RemoveAllListeners();
            GetComponent<Button>().onClick.AddListener(CloseWindow);
        }

        // Update is called once per frame
        void Update()
        {

        }

        private void CloseWindow()
        {
            m_ParentPageStack.PopPage();
        }

        private IEnumerator FadeinCoroutine(System.Action afterAction)
        {
            float startTime = Time.time;
            float ratio = 0;
            float curvevalue = 0;
            m_CanvasGroup.interactable = false;
            while (Time.time < startTime + m_AnimTime)
            {
                // With m_AnimTime 0.4, a frame 0.1 s after the start gives ratio 0.25 and alpha =
                // m_MovingCurve.Evaluate(0.25).
                ratio = (Time.time - startTime) / m_AnimTime;
                curvevalue = m_MovingCurve.Evaluate(ratio);
                m_CanvasGroup.alpha = curvevalue;
                yield return null;
            }
            ratio = 1;
            // The loop stops before ratio reaches 1, so alpha is set to exactly 1 here.
            m_CanvasGroup.alpha = 1;
            m_CanvasGroup.interactable = true;
            if (afterAction != null)
            {
                afterAction();
            }

        }
        private IEnumerator FadeoutCoroutine(System.Action afterAction)
        {
            float startTime = Time.time;
            float ratio = 0;
            float curvevalue = 0;
            m_CanvasGroup.interactable = false;
            // Starts from full alpha whatever the current value is, so a fade-out always begins
            // from a fully shown page.
            m_CanvasGroup.alpha = 1;
            while (Time.time < startTime + m_AnimTime)
            {
                ratio = (Time.time - startTime) / m_AnimTime;
                curvevalue = m_MovingCurve.Evaluate(ratio);
                curvevalue = 1 - curvevalue;
                m_CanvasGroup.alpha = curvevalue;
                yield return null;
            }
            m_CanvasGroup.alpha = 0;
            if (afterAction != null)
            {
                // afterAction runs while the object is still active; the object is only
                // deactivated afterwards.
                afterAction();
            }
            gameObject.SetActive(false);
            
        }
    }
}
