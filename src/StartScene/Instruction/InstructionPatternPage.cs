/*
 * Full-screen popup on the instruction stack that displays one texture from m_ShowTexs, picked by
 * the m_PatternID of the intent given to SetIntent. The download button passes the shown texture,
 * its name and "jpg" to ScreenshotManager.SaveImage. The close button and a Button on the page
 * itself pop this page off its parent's stack. Transitions fade the CanvasGroup's alpha along
 * m_MovingCurve instead of sliding. Start places the download button between two inspector
 * positions according to the screen's aspect ratio.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;



namespace StartScene.Instruction
{
    public class InstructionPatternPage : PageBaseClass
    {
        public float m_AnimTime = 0.4f;
        

        /// <summary>
        /// Index of the texture on screen, or -1 after an out-of-range pattern ID. DownTexture
        /// saves nothing at -1.
        /// </summary>
        int m_ShowTexIndex;
        public Texture2D[] m_ShowTexs;

        public AnimationCurve m_MovingCurve;

        public RawImage m_ChildImgShow;
        public Button m_DownloadButton;
        public Button m_CloseButton;

        public Vector4 m_DownloadButtonPosGroup; //xy 4:3 zw 16:9

        CanvasGroup m_CanvasGroup;

        PageStackManager m_ParentPageStack;

        public override int GetPageID()
        {
            return (int)InstructionPageID.InstructionPageIDPattern;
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
            // Alpha must be restored because ClosePage and the fade-out both leave it at 0.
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

        public override void StartFadeIn(Action endAction)
        {
            gameObject.SetActive(true);
            StartCoroutine(FadeinCoroutine(endAction));
            m_ShowState = SHOW_STATE_SHOW;
        }

        public override void StartFadeOut(Action endAction)
        {
            StartCoroutine(FadeoutCoroutine(endAction));
            m_ShowState = SHOW_STATE_HIDE;
        }

        /// <summary>
        /// A non-intent object, or null, leaves the shown texture as it was.
        /// </summary>
        public override void SetIntent(System.Object obj)
        {
            InstructionPageIntent tempIntent;
            tempIntent = obj as InstructionPageIntent;
            if (tempIntent != null)
            {
                SetInnerImage(tempIntent.m_PatternID);
            }
        }


        // Use this for initialization
        void Awake()
        {
            m_CanvasGroup = GetComponent<CanvasGroup>();
            m_ParentPageStack = transform.parent.gameObject.GetComponent<PageStackManager>();
        }

        void Start()
        {
            // Clicking the page's own Button, as well as the close button, pops this page.
            GetComponent<Button>().onClick.RemoveAllListeners();
            GetComponent<Button>().onClick.AddListener(CloseWindow);
            m_DownloadButton.onClick.RemoveAllListeners();
            m_DownloadButton.onClick.AddListener(DownTexture);
            m_CloseButton.onClick.RemoveAllListeners();
            m_CloseButton.onClick.AddListener(CloseWindow);

            CaculateCloseButtonPos();
        }

        // Update is called once per frame
        void Update()
        {

        }

        void SetInnerImage(int index)
        {
            // Indices outside m_ShowTexs clear the image and mark nothing as shown, rather than
            // indexing out of range.
            if (index >= 0 && index < m_ShowTexs.Length)
            {
                m_ChildImgShow.texture = m_ShowTexs[index];
                m_ShowTexIndex = index;
            }
            else
            {
                m_ShowTexIndex = -1;
                m_ChildImgShow.texture = null;
            }
        }

        void CloseWindow()
        {
            m_ParentPageStack.PopPage();
        }

        void DownTexture()
        {
            if (m_ShowTexIndex >= 0)
            {
                ScreenshotManager.SaveImage(m_ShowTexs[m_ShowTexIndex], m_ShowTexs[m_ShowTexIndex].name, "jpg");
            }
        }

        void CaculateCloseButtonPos()
        {
            float ratio = Convert.ToSingle(Screen.width) / Convert.ToSingle(Screen.height);
            // Maps the aspect ratio so that 4:3 gives 0 and 16:9 gives 1. Mathf.Lerp clamps to
            // that range, so wider screens use zw and narrower ones, portrait included, use xy.
            // For 16:10 (1.6): (1.6 - 1.333) / 0.444 = 0.6, which is 60% of the way from the 4:3
            // position to the 16:9 one.
            float ratioLerp = (ratio - (4.0f / 3.0f)) / ((16.0f / 9.0f) - (4.0f / 3.0f));
            float tempx = Mathf.Lerp(m_DownloadButtonPosGroup.x, m_DownloadButtonPosGroup.z, ratioLerp);
            float tempy = Mathf.Lerp(m_DownloadButtonPosGroup.y, m_DownloadButtonPosGroup.w, ratioLerp);

            m_DownloadButton.GetComponent<RectTransform>().localPosition = new Vector3(tempx, tempy, 0.0f);
        }

        /// <summary>
        /// Alpha follows curve(t), from curve(0) on the first step to an exact 1 at the end. Input
        /// stays blocked until then.
        /// </summary>
        IEnumerator FadeinCoroutine(Action afterAction)
        {
            float startTime = Time.time;
            float ratio = 0.0f;

            float curvevalue = 0.0f;
            m_CanvasGroup.interactable = false;
            while (Time.time < startTime + m_AnimTime)
            {
                ratio = (Time.time - startTime) / m_AnimTime;
                curvevalue = m_MovingCurve.Evaluate(ratio);
                m_CanvasGroup.alpha = curvevalue;
                yield return null;
            }
            ratio = 1.0f;
            m_CanvasGroup.alpha = 1.0f;
            m_CanvasGroup.interactable = true;
            if (afterAction != null)
                afterAction();
        }

        /// <summary>
        /// Starts from full opacity, sets alpha = 1 - curve(t), and ends at 0. Input remains
        /// disabled, and the object is deactivated after afterAction.
        /// </summary>
        IEnumerator FadeoutCoroutine(Action afterAction)
        {
            float startTime = Time.time;
            float ratio = 0.0f;

            float curvevalue = 0.0f;

            m_CanvasGroup.interactable = false;
            m_CanvasGroup.alpha = 1.0f;
            while (Time.time < startTime + m_AnimTime)
            {
                ratio = (Time.time - startTime) / m_AnimTime;
                curvevalue = m_MovingCurve.Evaluate(ratio);
                curvevalue = 1.0f - curvevalue;
                m_CanvasGroup.alpha = curvevalue;
                yield return null;
            }
            m_CanvasGroup.alpha = 0.0f;
            if (afterAction != null)
                afterAction();
            gameObject.SetActive(false);
        }


    }
}
