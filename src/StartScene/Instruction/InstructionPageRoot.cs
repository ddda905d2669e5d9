/*
 * Container page for the instruction pages. It owns a PageStackManager holding the sub-pages,
 * identified by InstructionPageID, and is itself a page on the PageStackManager at the hierarchy
 * root. Showing it, directly or with a fade, resets the inner stack to Element1. Its transitions
 * fade the whole group's alpha along m_MovingCurve. Sub-pages close the whole set by calling
 * CloseInstuctionPage, which pops the outer stack.
 */
using UnityEngine;
using System.Collections;
using System;

namespace StartScene.Instruction
{
    /// <summary>
    /// Values the sub-pages return from GetPageID and pass to ReplacePage, so each must stay
    /// unique. Pattern sits at 1, between Element1 and Element2.
    /// </summary>
    public enum InstructionPageID
    {
        InstructionPageIDElement1 = 0,
        InstructionPageIDPattern = 1,
        InstructionPageIDElement2 = 2,
        InstructionPageIDElement3 = 3,
        InstructionPageIDElement4 = 4,
        InstructionPageIDElement5 = 5,
    }

    public class InstructionPageRoot : PageBaseClass
    {
        public float m_AnimTime = 0.4f;

        public AnimationCurve m_MovingCurve;

        float m_ScreenHeight = 722.0f;

        float m_PosX;
        PageStackManager m_ParentPageManager;

        PageStackManager m_CurrentPageManager;


        CanvasGroup m_CanvasGroup;

        public override int GetPageID()
        {
            return (int)PageID.PageIDInstruction;
        }

        public override void OnInFocus()
        {

        }

        public override void OnLostFocus()
        {

        }

        public override void ShowPage()
        {
            // Rebuilding the inner stack means the instruction set always reopens on Element1,
            // shown without animation.
            GetComponent<PageStackManager>().ClearAllPage();
            GetComponent<PageStackManager>().PushPage((int)InstructionPageID.InstructionPageIDElement1, (int)PageTransitionAnimationID.PageTransitionAnimationIDDirect);
            // an earlier fade-out left the alpha at 0
            GetComponent<CanvasGroup>().alpha = 1.0f;
            gameObject.SetActive(true);
            m_ShowState = SHOW_STATE_SHOW;
        }

        public override void ClosePage()
        {
            GetComponent<PageStackManager>().ClearAllPage();
            gameObject.SetActive(false);
            m_ShowState = SHOW_STATE_HIDE;
        }

        public override void StartFadeIn(Action endAction)
        {
            gameObject.SetActive(true);
            StartCoroutine(FadeInCoroutine(endAction));
            m_ShowState = SHOW_STATE_SHOW;
        }

        public override void StartFadeOut(Action endAction)
        {
            StartCoroutine(FadeOutCoroutine(endAction));
            m_ShowState = SHOW_STATE_HIDE;
        }


        // Use this for initializatio0n
        void Awake()
        {
            // The outer stack lives on transform.root, while the inner one is on this object.
            m_ParentPageManager = transform.root.gameObject.GetComponent<PageStackManager>();
            m_CurrentPageManager = GetComponent<PageStackManager>();
            m_CanvasGroup = GetComponent<CanvasGroup>();
        }
        void Start()
        {


        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Pops the top page of the outer stack found in Awake.
        /// </summary>
        public void CloseInstuctionPage()
        {
            m_ParentPageManager.PopPage();
        }

        /// <summary>
        /// Resets the inner stack before the fade, so the first sub-page is already in place when
        /// alpha starts rising from 0. Alpha follows curve(t) each frame and is forced to 1 at the
        /// end.
        /// </summary>
        IEnumerator FadeInCoroutine(Action afteraction)
        {
            Debug.Log("Begin Transit");
            m_CurrentPageManager.ClearAllPage();
            m_CurrentPageManager.PushPage((int)InstructionPageID.InstructionPageIDElement1, (int)PageTransitionAnimationID.PageTransitionAnimationIDDirect);
            m_CanvasGroup.alpha = 0.0f;
            float startTime = Time.time;
            float ratio = 0.0f;

            float curvevalue = 0.0f;

            while (Time.time < startTime + m_AnimTime)
            {
                ratio = (Time.time - startTime) / m_AnimTime;
                curvevalue = m_MovingCurve.Evaluate(ratio);
                m_CanvasGroup.alpha = curvevalue;
                yield return null;
            }
            ratio = 1.0f;
            m_CanvasGroup.alpha = 1.0f;
            if (afteraction != null)
                afteraction();
        }

        IEnumerator FadeOutCoroutine(Action afteraction)
        {
            float startTime = Time.time;
            float ratio = 0.0f;

            float curvevalue = 0.0f;

            while (Time.time < startTime + m_AnimTime)
            {
                ratio = (Time.time - startTime) / m_AnimTime;
                // Reads the curve backwards, so alpha retraces the fade-in values in reverse. This
                // differs from 1 - curve(t) when the curve is not symmetric; for example, with
                // curve(0.25) = 0.1, alpha at t = 0.75 is 0.1.
                curvevalue = m_MovingCurve.Evaluate(1.0f - ratio);
                m_CanvasGroup.alpha = curvevalue;
                yield return 0;
            }
            ratio = 1.0f;
            m_CanvasGroup.alpha = 0.0f;
            if (afteraction != null)
                afteraction();
            gameObject.SetActive(false);

        }



    }
}
