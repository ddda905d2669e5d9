/*
 * Shows a delete confirmation page inside a PageStackManager found on the parent object. It
 * returns the user's choice by popping itself with a ProductPageIntent whose action ID is delete
 * or cancel. The page can appear or vanish at once through ShowPage and ClosePage, or fade through
 * coroutines whose alpha follows m_MovingCurve over m_AnimTime seconds, with input blocked during
 * the fade. m_ShowState is set as soon as a fade starts, not when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace StartScene.Production
{
    public class ProductDeleteConfirmPage : PageBaseClass
    {
        public float m_AnimTime = 0.3f;
        /// <summary>
        /// Sampled with a 0..1 time ratio; fade in uses the sample directly as alpha, and fade out
        /// uses one minus it.
        /// </summary>
        public AnimationCurve m_MovingCurve;
        public Button m_OKButton;
        public Button m_CancelButton;

        private CanvasGroup m_CanvasGroup;
        private PageStackManager m_ParentPageStack;

        public override int GetPageID()
        {
            return (int)eProductPageID.eConfirmDelete;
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
            GetComponent<CanvasGroup>().alpha = 1.0f;
            GetComponent<CanvasGroup>().interactable = true;
            gameObject.SetActive(true);
            m_ShowState = SHOW_STATE_SHOW;
        }

        public override void ClosePage()
        {
            GetComponent<CanvasGroup>().alpha = 0.0f;
            GetComponent<CanvasGroup>().interactable = false;
            gameObject.SetActive(false);
            m_ShowState = SHOW_STATE_HIDE;
        }

        public override void StartFadeIn(System.Action endAction)
        {
            // Activated before StartCoroutine because Unity cannot start a coroutine on an
            // inactive object.
            gameObject.SetActive(true);
            StartCoroutine(FadeinCoroutine(endAction));
            m_ShowState = SHOW_STATE_SHOW;
        }

        public override void StartFadeOut(System.Action endAction)
        {
            // Leaves the object active; FadeoutCoroutine deactivates it after the end action runs.
            StartCoroutine(FadeoutCoroutine(endAction));
            m_ShowState = SHOW_STATE_HIDE;
        }

        #region Messy code
        // Use this for initialization
        void Awake()
        {
            m_CanvasGroup = GetComponent<CanvasGroup>();
            // Requires the immediate parent to carry a PageStackManager, which receives both
            // button results.
            m_ParentPageStack = this.transform.parent.gameObject.GetComponent<PageStackManager>();

            m_OKButton.onClick.RemoveAllListeners();
            m_CancelButton.onClick.RemoveAllListeners();

            m_OKButton.onClick.AddListener(OnOKButtonClick);
            m_CancelButton.onClick.AddListener(OnCancelButtonClick);
        }

        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        private void OnCancelButtonClick()
        {
            ProductPageIntent retintent = new ProductPageIntent();
            retintent.m_ActionID = (int)eProductPageResult.cancel;
            // Popping with the cancel result hands the decision back to the page stack; OK does
            // the same with the delete result.
            m_ParentPageStack.PopPage(retintent);
        }

        private void OnOKButtonClick()
        {
            ProductPageIntent retintent = new ProductPageIntent();
            retintent.m_ActionID = (int)eProductPageResult.delete;
            m_ParentPageStack.PopPage(retintent);
        }
        #endregion Messy code

        #region Part of Animation Messy code

        IEnumerator FadeinCoroutine(System.Action afterAction)
        {
            float starttime = Time.time;
            float ratio = 0.0f;
            float curvevalue = 0.0f;
            m_CanvasGroup.interactable = false;
            // Example: with m_AnimTime 0.3, a frame 0.15 s in has ratio 0.5, and alpha equals the
            // curve's value at 0.5.
            while (Time.time < starttime + m_AnimTime)
            {
                ratio = (Time.time - starttime) / m_AnimTime;
                curvevalue = m_MovingCurve.Evaluate(ratio);
                m_CanvasGroup.alpha = curvevalue;
                yield return null;
            }
            // The loop ends before the ratio reaches 1, so the final alpha and interactivity are
            // set explicitly rather than taken from the last curve sample.
            ratio = 1.0f;
            m_CanvasGroup.alpha = 1.0f;
            m_CanvasGroup.interactable = true;

            if (afterAction != null)
            {
                afterAction();
            }
        }

        IEnumerator FadeoutCoroutine(System.Action afterAction)
        {
            float starttime = Time.time;
            float ratio = 0.0f;
            float curvevalue = 0.0f;
            m_CanvasGroup.interactable = false;
            // Starts from full opacity whatever the current alpha is.
            m_CanvasGroup.alpha = 1.0f;
            while (Time.time < starttime + m_AnimTime)
            {
                ratio = (Time.time - starttime) / m_AnimTime;
                curvevalue = m_MovingCurve.Evaluate(ratio);
                curvevalue = 1.0f - curvevalue;
                m_CanvasGroup.alpha = curvevalue;
                yield return null;
            }
            m_CanvasGroup.alpha = 0.0f;

            if (afterAction != null)
            {
                afterAction();
            }

            // Deactivation comes after the end action, so the callback runs while the page is
            // still active; interactivity has been off since the fade began.
            gameObject.SetActive(false);
        }

        #endregion Part of Animation Messy code
    }
}
