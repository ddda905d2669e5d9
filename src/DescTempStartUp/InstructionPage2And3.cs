/*
 * Runs two instruction pages that a parent page stack can show instantly or slide in from the
 * right and out to the left along an animation curve. Awake caches the parent's
 * DescSceneInstructionClass and PageStackManager. Start sizes the slide distance from the screen's
 * aspect ratio and binds the page's own Button so a click closes through the parent. The fade
 * coroutines switch off CanvasGroup interaction while moving and call a completion callback at the
 * end; fade-out then sets the Toolbox help state to 0 and deactivates the page. The two classes
 * differ in page ID, in page 3's ClosePage also resetting the help state, and in page 2 having a
 * next-page handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DescTempStartUp
{
    public class InstructionPage2 : PageBaseClass
    {
        /// <summary>
        /// Sampled with a ratio from 0 to 1 over m_AnimTime; its value is the fraction of
        /// m_ScreenWidth already travelled.
        /// </summary>
        public AnimationCurve m_MovingCurve;

        private DescSceneInstructionClass m_ParentClass;

        private PageStackManager m_ParentPageStack;

        /// <summary>
        /// Slide duration in seconds, measured with Time.time, so it follows Time.timeScale.
        /// </summary>
        public float m_AnimTime = 0.4f;

        /// <summary>
        /// Constant factor in Start's slide-distance formula; nothing changes it.
        /// </summary>
        private float m_ScreenHeight = 722f;

        /// <summary>
        /// Horizontal slide distance in local units; the initializer holds only until Start
        /// recomputes it, so a fade begun before Start places its first frame with 1284.
        /// </summary>
        private float m_ScreenWidth = 1284f;

        /// <summary>
        /// Y coordinate kept at every position the slides set.
        /// </summary>
        private float m_PosY;

        public override int GetPageID()
        {
            return 1;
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
            gameObject.SetActive(true);
            GetComponent<CanvasGroup>().interactable = true;
            // Instant counterpart of StartFadeIn: no animation, and interaction is enabled at
            // once.
            m_ShowState = SHOW_STATE_SHOW;
        }

        public override void ClosePage()
        {
            GetComponent<CanvasGroup>().interactable = false;
            gameObject.SetActive(false);
            m_ShowState = SHOW_STATE_HIDE;
        }

        public override void StartFadeIn(System.Action endAction)
        {
            gameObject.SetActive(true);
            StartCoroutine(FadeInCoroutine(endAction));
            // m_ShowState changes as soon as the slide starts, so it tells the target state, not
            // that the animation has finished.
            m_ShowState = SHOW_STATE_SHOW;
        }

        public override void StartFadeOut(System.Action endAction)
        {
            StartCoroutine(FadeOutCoroutine(endAction));
            m_ShowState = SHOW_STATE_HIDE;
        }

        private void Awake()
        {
            // The parent object must carry both components; they are cached in Awake so they are
            // ready even when a fade starts right after activation, before Start.
            m_ParentClass = transform.parent.gameObject.GetComponent<DescSceneInstructionClass>();
            m_ParentPageStack = transform.parent.gameObject.GetComponent<PageStackManager>();
        }

        private void Start()
        {
            // The long screen side is scaled against the short one, so orientation does not
            // matter: 1920x1080 gives ceil(1920*722/1080) = ceil(1283.56) = 1284, and 1080x1920
            // gives the same.
            if (Screen.width < Screen.height)
            {
                m_ScreenWidth = Convert.ToSingle(Screen.height) * m_ScreenHeight;
                m_ScreenWidth = Mathf.Ceil(m_ScreenWidth / Convert.ToSingle(Screen.width));
            }
            else
            {
                m_ScreenWidth = Convert.ToSingle(Screen.width) * m_ScreenHeight;
                m_ScreenWidth = Mathf.Ceil(m_ScreenWidth / Convert.ToSingle(Screen.height));
            }
            // RemoveAllListeners clears only listeners added from script, so a repeated Start
            // cannot bind the close handler twice; handlers set in the inspector remain.
            GetComponent<Button>().onClick.RemoveAllListeners();
            GetComponent<Button>().onClick.AddListener(OnCloseButtonClick);
        }

        private void Update()
        {
        }

        private IEnumerator FadeInCoroutine(System.Action afterAction)
        {
            // Interaction stays off during the slide so a click cannot start another action
            // mid-animation; it is switched back on once the slide ends.
            GetComponent<CanvasGroup>().interactable = false;
            float startTime = Time.time;
            float ratio = 0f;
            float curvevalue = 0f;
            RectTransform recttran = GetComponent<RectTransform>();
            // Placed one slide distance to the right before the first frame so the page never
            // appears at its final spot.
            recttran.localPosition = new Vector3(m_ScreenWidth, m_PosY, 0f);
            // The loop stops once m_AnimTime has passed, and the last frame's ratio is below 1, so
            // the position is snapped to 0 afterwards.
            while (Time.time < startTime + m_AnimTime)
            {
                ratio = (Time.time - startTime) / m_AnimTime;
                curvevalue = m_MovingCurve.Evaluate(ratio);
                curvevalue = 1f - curvevalue;
                // Inverted curve value times the distance: with a width of 1284 and a curve value
                // of 0.25, x = 0.75 * 1284 = 963.
                curvevalue *= m_ScreenWidth;
                recttran.localPosition = new Vector3(curvevalue, m_PosY, 0f);
                yield return 0;
            }
            ratio = 1f;
            recttran.localPosition = new Vector3(0f, m_PosY, 0f);
            GetComponent<CanvasGroup>().interactable = true;
            if (afterAction != null)
            {
                afterAction();
            }
        }

        private IEnumerator FadeOutCoroutine(System.Action afterAction)
        {
            float startTime = Time.time;
            GetComponent<CanvasGroup>().interactable = false;
            float ratio = 0f;
            float curvevalue = 0f;
            RectTransform recttran = GetComponent<RectTransform>();
            recttran.localPosition = new Vector3(0f, m_PosY, 0f);
            while (Time.time < startTime + m_AnimTime)
            {
                ratio = (Time.time - startTime) / m_AnimTime;
                curvevalue = m_MovingCurve.Evaluate(ratio);
                curvevalue *= m_ScreenWidth;
                // Negated, so the page moves left: a curve value of 0.5 with a width of 1284 gives
                // x = -642.
                recttran.localPosition = new Vector3(-curvevalue, m_PosY, 0f);
                yield return 0;
            }
            recttran.localPosition = new Vector3(-m_ScreenWidth, m_PosY, 0f);
            // The callback runs before the help state is reset and the page is deactivated.
            if (afterAction != null)
            {
                afterAction();
            }
            Singleton<Toolbox>.Instance.SetShowHelpState(0);
            gameObject.SetActive(false);
        }

        private void OnPrevPageButtonClick()
        {
            m_ParentPageStack.ReplacePage(0, 1);
        }

        private void OnNextPageButtonClick()
        {
            // The arguments 2 and 1 are the values GetPageID returns for InstructionPage3 and this
            // page.
            m_ParentPageStack.ReplacePage(2, 1);
        }

        private void OnCloseButtonClick()
        {
            m_ParentClass.OnCloseButClick();
        }
    }
    /// <summary>
    /// The same sliding page as InstructionPage2 with page ID 2; ClosePage here also resets the
    /// Toolbox help state.
    /// </summary>
    public class InstructionPage3 : PageBaseClass
    {
        public AnimationCurve m_MovingCurve;

        private DescSceneInstructionClass m_ParentClass;

        private PageStackManager m_ParentPageStack;

        public float m_AnimTime = 0.4f;

        private float m_ScreenHeight = 722f;

        private float m_ScreenWidth = 1284f;

        private float m_PosY;

        public override int GetPageID()
        {
            return 2;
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
            gameObject.SetActive(true);
            GetComponent<CanvasGroup>().interactable = true;
            m_ShowState = SHOW_STATE_SHOW;
        }

        public override void ClosePage()
        {
            GetComponent<CanvasGroup>().interactable = false;
            // The instant close resets the help state just as FadeOutCoroutine does.
            Singleton<Toolbox>.Instance.SetShowHelpState(0);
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

        private void Awake()
        {
            m_ParentClass = transform.parent.gameObject.GetComponent<DescSceneInstructionClass>();
            m_ParentPageStack = transform.parent.gameObject.GetComponent<PageStackManager>();
        }

        private void Start()
        {
            // Same aspect-based slide distance as InstructionPage2.Start.
            if (Screen.width < Screen.height)
            {
                m_ScreenWidth = Convert.ToSingle(Screen.height) * m_ScreenHeight;
                m_ScreenWidth = Mathf.Ceil(m_ScreenWidth / Convert.ToSingle(Screen.width));
            }
            else
            {
                m_ScreenWidth = Convert.ToSingle(Screen.width) * m_ScreenHeight;
                m_ScreenWidth = Mathf.Ceil(m_ScreenWidth / Convert.ToSingle(Screen.height));
            }
            GetComponent<Button>().onClick.RemoveAllListeners();
            GetComponent<Button>().onClick.AddListener(OnCloseButtonClick);
        }

        private void Update()
        {
        }

        private IEnumerator FadeInCoroutine(System.Action afterAction)
        {
            GetComponent<CanvasGroup>().interactable = false;
            float startTime = Time.time;
            float ratio = 0f;
            float curvevalue = 0f;
            RectTransform recttran = GetComponent<RectTransform>();
            recttran.localPosition = new Vector3(m_ScreenWidth, m_PosY, 0f);
            // Same right-to-left entry and snap to 0 as InstructionPage2's fade-in.
            while (Time.time < startTime + m_AnimTime)
            {
                ratio = (Time.time - startTime) / m_AnimTime;
                curvevalue = m_MovingCurve.Evaluate(ratio);
                curvevalue = 1f - curvevalue;
                curvevalue *= m_ScreenWidth;
                recttran.localPosition = new Vector3(curvevalue, m_PosY, 0f);
                yield return 0;
            }
            ratio = 1f;
            recttran.localPosition = new Vector3(0f, m_PosY, 0f);
            GetComponent<CanvasGroup>().interactable = true;
            if (afterAction != null)
            {
                afterAction();
            }
        }

        private IEnumerator FadeOutCoroutine(System.Action afterAction)
        {
            float startTime = Time.time;
            GetComponent<CanvasGroup>().interactable = false;
            float ratio = 0f;
            float curvevalue = 0f;
            RectTransform recttran = GetComponent<RectTransform>();
            recttran.localPosition = new Vector3(0f, m_PosY, 0f);
            while (Time.time < startTime + m_AnimTime)
            {
                ratio = (Time.time - startTime) / m_AnimTime;
                curvevalue = m_MovingCurve.Evaluate(ratio);
                curvevalue *= m_ScreenWidth;
                recttran.localPosition = new Vector3(-curvevalue, m_PosY, 0f);
                yield return 0;
            }
            recttran.localPosition = new Vector3(-m_ScreenWidth, m_PosY, 0f);
            if (afterAction != null)
            {
                afterAction();
            }
            // Runs after the callback, then the page is hidden.
            Singleton<Toolbox>.Instance.SetShowHelpState(0);
            gameObject.SetActive(false);
        }

        private void OnPrevPageButtonClick()
        {
            m_ParentPageStack.ReplacePage(0, 1);
        }

        private void OnCloseButtonClick()
        {
            m_ParentClass.OnCloseButClick();
        }
    }
}
