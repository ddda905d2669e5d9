/*
 * Last instruction page. It shows a background texture scaled to the screen's aspect ratio and
 * slides horizontally in and out under its owning PageStackManager. It works like the fourth page
 * but has no forward step: the prev button or a right swipe replaces it with page 4, which is told
 * to enter from the left. The close button defers to InstructionPageRoot. The fade-in side comes
 * from SetIntent, while the fade-out always leaves to the right.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;


namespace StartScene.Instruction
{
    public class InstructionPage5 : PageBaseClass
    {
        /// <summary>
        /// Seconds per slide. A value of 0 skips the animation loops and places the page at its end
        /// position at once.
        /// </summary>
        public float m_AnimTime = 0.4f;

        public Texture2D m_BGSourceImg;
        public Material m_CropMaterial;
        RawImage m_BGPanalImg;

        public AnimationCurve m_MovingCurve;

        public Button m_PrevPageButton;
        public Button m_CloseButton;

        InstructionPageRoot m_ParentClass;
        PageStackManager m_ParentPageStack;

        float m_PosY;

        /// <summary>
        /// Canvas reference height. Start replaces the 1284 width default with the long screen side
        /// scaled to this height; the default stays in use until then.
        /// </summary>
        float m_ScreenHeight = 722.0f;
        float m_ScreenWidth = 1284;

        /// <summary>
        /// 1 means enter from the right; any other value means enter from the left. There is no
        /// fade-out counterpart because this page always leaves to the right.
        /// </summary>
        int m_FadeinDirection = 1;


        public override int GetPageID()
        {
            return (int)InstructionPageID.InstructionPageIDElement5;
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
            GetComponent<RectTransform>().localPosition = new Vector3(0.0f, m_PosY, 0.0f);
            m_ShowState = SHOW_STATE_SHOW;
        }

        public override void ClosePage()
        {
            GetComponent<CanvasGroup>().interactable = false;
            gameObject.SetActive(false);
            m_ShowState = SHOW_STATE_HIDE;
        }
            
        public override void StartFadeIn(Action endAction)
        {
            gameObject.SetActive(true);
            // The shown state is set while the slide is still running, so right swipes are already
            // honoured.
            if (m_FadeinDirection == 1)
                StartCoroutine(FadeInCoroutine2(endAction));
            else
                StartCoroutine(FadeInCoroutine1(endAction));
            m_ShowState = SHOW_STATE_SHOW;
        }

        public override void StartFadeOut(Action endAction)
        {
            // The exit is always to the right, the side opposite to page 4 entering from the left.
            StartCoroutine(FadeOutCoroutine(endAction));
            m_ShowState = SHOW_STATE_HIDE;
        }

        /// <summary>
        /// Ignores anything that isn't an InstructionPageIntent and keeps the last direction.
        /// </summary>
        public override void SetIntent(System.Object obj)
        {
            InstructionPageIntent tempIntent;
            tempIntent = obj as InstructionPageIntent;
            if (tempIntent != null)
            {
                m_FadeinDirection = tempIntent.m_FadeInDirection;
            }
        }


        // Use this for initializatio0n
        void Awake()
        {
            // The direct parent must carry InstructionPageRoot and PageStackManager, which the
            // close and prev handlers use.
            m_ParentClass = transform.parent.gameObject.GetComponent<InstructionPageRoot>();
            m_ParentPageStack = transform.parent.gameObject.GetComponent<PageStackManager>();
        }
        void Start()
        {
            // Long-over-short ratio, at least 1 in both orientations. For 2732x2048 landscape:
            // m_ScreenWidth = ceil(2732 * 722 / 2048) = ceil(963.14) = 964, and ratio = 1.33.
            float ratio = Convert.ToSingle(Screen.width) / Convert.ToSingle(Screen.height);
            if (Screen.width < Screen.height)
            {
                m_ScreenWidth = Convert.ToSingle(Screen.height) * m_ScreenHeight;
                m_ScreenWidth = Mathf.Ceil(m_ScreenWidth / Convert.ToSingle(Screen.width));
                ratio = 1.0f / ratio;
            }
            else
            {
                m_ScreenWidth = Convert.ToSingle(Screen.width) * m_ScreenHeight;
                m_ScreenWidth = Mathf.Ceil(m_ScreenWidth / Convert.ToSingle(Screen.height));
            }

            m_BGPanalImg = GetComponent<RawImage>();
            Vector4 tempCalc = Vector4.zero;
            tempCalc.w = 0.0f;
            tempCalc.z = 0.0f;
            tempCalc.y = 1.0f;
            tempCalc.x = 1.0f;
            // Without a texture, the RawImage's existing texture and material are kept. With one,
            // the _UVScale factor shrinks on whichever axis the texture is relatively longer; for
            // example, a square texture (1.0) on a 1.33 screen gets y = 0.75.
            if (m_BGSourceImg != null)
            {
                float tempRatio = Convert.ToSingle(m_BGSourceImg.width) / Convert.ToSingle(m_BGSourceImg.height);
                if (tempRatio > ratio)
                {
                    tempCalc.x = ratio / tempRatio;
                }
                else
                {
                    tempCalc.y = tempRatio / ratio;
                }
                m_CropMaterial.SetVector("_UVScale", tempCalc);
                m_BGPanalImg.material = m_CropMaterial;
                m_BGPanalImg.texture = m_BGSourceImg;
            }
            // Clears earlier script-added listeners before wiring the two handlers; inspector-set
            // listeners stay.
            m_PrevPageButton.onClick.RemoveAllListeners();
            m_CloseButton.onClick.RemoveAllListeners();
            m_PrevPageButton.onClick.AddListener(OnPrevPageButtonClick);
            m_CloseButton.onClick.AddListener(OnCloseButtonClick);
        }

        // Update is called once per frame
        void Update()
        {
            if (m_ShowState == SHOW_STATE_SHOW)
            {
                int direction = Toolbox.RegisterComponent<TouchManager>().GetMoveDirection();
                // Only a right swipe is handled, since there is no page after this one.
                if (direction == (int)SydeRexMoveDirection.SydeRexMoveDirectionIDRight)
                {
                    OnPrevPageButtonClick();
                }
            }

        }

        /// <summary>
        /// Enters from the left with x = -(1 - curve(t)) * m_ScreenWidth. If the curve starts at 0,
        /// x is -1284 at t = 0, and it reaches 0 when the curve reaches 1. Input is disabled for
        /// the whole slide.
        /// </summary>
        IEnumerator FadeInCoroutine1(Action afterAction)
        {
            GetComponent<CanvasGroup>().interactable = false;
            float startTime = Time.time;
            float ratio = 0.0f;

            float curvevalue = 0.0f;
            RectTransform recttran = GetComponent<RectTransform>();
            recttran.localPosition = new Vector3(-m_ScreenWidth, m_PosY, 0.0f);

            while (Time.time < startTime + m_AnimTime)
            {
                ratio = (Time.time - startTime) / m_AnimTime;
                curvevalue = m_MovingCurve.Evaluate(ratio);
                curvevalue = 1.0f - curvevalue;
                curvevalue *= m_ScreenWidth;
                recttran.localPosition = new Vector3(-curvevalue, m_PosY, 0.0f);
                yield return 0;
            }
            // Snaps to rest, since the final loop frame ends just short of the full duration, then
            // re-enables input before the callback.
            ratio = 1.0f;
            recttran.localPosition = new Vector3(0.0f, m_PosY, 0.0f);

            GetComponent<CanvasGroup>().interactable = true;
            if (afterAction != null)
                afterAction();
        }

        /// <summary>
        /// Enters from the right, with x going from +m_ScreenWidth to 0 along the same curve.
        /// </summary>
        IEnumerator FadeInCoroutine2(Action afterAction)
        {
            GetComponent<CanvasGroup>().interactable = false;
            float startTime = Time.time;
            float ratio = 0.0f;

            float curvevalue = 0.0f;
            RectTransform recttran = GetComponent<RectTransform>();
            recttran.localPosition = new Vector3(m_ScreenWidth, m_PosY, 0.0f);

            while (Time.time < startTime + m_AnimTime)
            {
                ratio = (Time.time - startTime) / m_AnimTime;
                curvevalue = m_MovingCurve.Evaluate(ratio);
                curvevalue = 1.0f - curvevalue;
                curvevalue *= m_ScreenWidth;
                recttran.localPosition = new Vector3(curvevalue, m_PosY, 0.0f);
                yield return 0;
            }
            ratio = 1.0f;
            recttran.localPosition = new Vector3(0.0f, m_PosY, 0.0f);

            GetComponent<CanvasGroup>().interactable = true;
            if (afterAction != null)
                afterAction();
        }
            
        /// <summary>
        /// Leaves to the right with x = curve(t) * m_ScreenWidth, and input stays disabled
        /// afterwards. Deactivating the object after afterAction halts any coroutine left on it.
        /// </summary>
        IEnumerator FadeOutCoroutine(Action afterAction)
        {
            float startTime = Time.time;
            GetComponent<CanvasGroup>().interactable = false;
            float ratio = 0.0f;

            float curvevalue = 0.0f;
            RectTransform recttran = GetComponent<RectTransform>();
            recttran.localPosition = new Vector3(0.0f, m_PosY, 0.0f);

            while (Time.time < startTime + m_AnimTime)
            {
                ratio = (Time.time - startTime) / m_AnimTime;
                curvevalue = m_MovingCurve.Evaluate(ratio);
                curvevalue *= m_ScreenWidth;
                recttran.localPosition = new Vector3(curvevalue, m_PosY, 0.0f);
                yield return 0;
            }
            recttran.localPosition = new Vector3(m_ScreenWidth, m_PosY, 0.0f);
            if (afterAction != null)
                afterAction();
            gameObject.SetActive(false);
        }


        /// <summary>
        /// Page 4 is asked to enter from the left, opposite to this page's rightward exit.
        /// </summary>
        void OnPrevPageButtonClick()
        {
            InstructionPageIntent newIntent = new InstructionPageIntent();
            newIntent.m_FadeInDirection = -1;
            m_ParentPageStack.ReplacePage((int)InstructionPageID.InstructionPageIDElement4, 1, newIntent);
        }
        void OnCloseButtonClick()
        {
            // Closes through the root's outer stack rather than the stack this page belongs to.
            m_ParentClass.CloseInstuctionPage();
        }
    }
}
