/*
 * Fourth instruction page. It is a full-screen panel that shows a background texture scaled to the
 * screen's aspect ratio and slides horizontally in and out. Its owning PageStackManager drives it
 * through ShowPage, ClosePage, StartFadeIn and StartFadeOut. The prev and next buttons, or a swipe
 * read in Update, ask that stack to replace it with page 3 or page 5. The slide sides are shared
 * state: SetIntent sets where the page enters from, and each button handler sets
 * m_FadeoutDirection before calling ReplacePage. The close button hands control to
 * InstructionPageRoot.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;


namespace StartScene.Instruction
{
    public class InstructionPage4 : PageBaseClass
    {
        /// <summary>
        /// Length of every slide in seconds. With 0 the animation loops are skipped and the page
        /// jumps straight to its end position.
        /// </summary>
        public float m_AnimTime = 0.4f;

        /// <summary>
        /// When assigned, Start shows this texture on the RawImage through m_CropMaterial. When
        /// null, the RawImage keeps the texture and material it already has.
        /// </summary>
        public Texture2D m_BGSourceImg;
        public Material m_CropMaterial;
        RawImage m_BGPanalImg;

        /// <summary>
        /// Maps the elapsed fraction (0..1) of m_AnimTime to slide progress. Fade-ins offset the
        /// page by (1 - value) * width and fade-outs by value * width, so a curve running 0 to 1
        /// gives a full slide.
        /// </summary>
        public AnimationCurve m_MovingCurve;

        public Button m_PrevPageButton;
        public Button m_NextPageButton;
        public Button m_CloseButton;

        InstructionPageRoot m_ParentClass;
        PageStackManager m_ParentPageStack;

        /// <summary>
        /// Vertical offset reused by every localPosition set here, so slides move only along x.
        /// </summary>
        float m_PosY;

        /// <summary>
        /// Reference canvas height. Start derives m_ScreenWidth from it and the screen aspect. The
        /// 1284 default is what 1920x1080 gives (1920 * 722 / 1080 = 1283.56, rounded up). It stays
        /// in use until Start runs, including the first frame of a slide begun on the page's first
        /// activation.
        /// </summary>
        float m_ScreenHeight = 722.0f;
        float m_ScreenWidth = 1284;

        /// <summary>
        /// Both fields use 1 for the right-hand side and any other value for the left. SetIntent
        /// writes m_FadeinDirection; the button handlers write m_FadeoutDirection.
        /// </summary>
        int m_FadeinDirection = 1;
        int m_FadeoutDirection = -1;

        public override int GetPageID()
        {
            return (int)InstructionPageID.InstructionPageIDElement4;
        }

            //when the root window has focus, this pages' buttons are allowed
        public override void OnInFocus()
        {
            GetComponent<CanvasGroup>().interactable = true;
        }

            //when the root window loses focus, this pges' buttons are not allowd
        public override void OnLostFocus()
        {
            GetComponent<CanvasGroup>().interactable = false;
        }

        public override void ShowPage()
        {
            gameObject.SetActive(true);
            GetComponent<CanvasGroup>().interactable = true;
            // Snaps to the resting position with no animation, undoing any offset left by an
            // earlier slide.
            GetComponent<RectTransform>().localPosition = new Vector3(0.0f, m_PosY, 0.0f);
            m_ShowState = SHOW_STATE_SHOW;
        }

        public override void ClosePage()
        {
            GetComponent<CanvasGroup>().interactable = false;
            gameObject.SetActive(false);
            m_ShowState = SHOW_STATE_HIDE;
        }

        //the page start fade in with animation
        public override void StartFadeIn(Action endAction)
        {
            gameObject.SetActive(true);
            // 1 slides in from the right (FadeInCoroutine2); anything else slides in from the
            // left. The state is marked shown at once, so Update already reacts to swipes while
            // the slide runs.
            if (m_FadeinDirection == 1)
                StartCoroutine(FadeInCoroutine2(endAction));
            else
                StartCoroutine(FadeInCoroutine1(endAction));
            m_ShowState = SHOW_STATE_SHOW;
        }

            //start to fade out the page
        public override void StartFadeOut(Action endAction)
        {
            // 1 leaves to the right (FadeOutCoroutine2); anything else leaves to the left. Marking
            // the page hidden immediately stops Update from reading swipes during the slide.
            if (m_FadeoutDirection == 1)
                StartCoroutine(FadeOutCoroutine2(endAction));
            else
                StartCoroutine(FadeOutCoroutine1(endAction));
            m_ShowState = SHOW_STATE_HIDE;
        }

        /// <summary>
        /// Only an InstructionPageIntent is used. Any other object, or null, leaves the previous
        /// fade-in direction unchanged.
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
            // Both components must be on the direct parent, because the button handlers call
            // through these references.
            m_ParentClass = transform.parent.gameObject.GetComponent<InstructionPageRoot>();
            m_ParentPageStack = transform.parent.gameObject.GetComponent<PageStackManager>();
        }
        void Start()
        {
            // ratio is the long side over the short side, so it is at least 1 in either
            // orientation. m_ScreenWidth is the long side scaled so that the short side equals
            // m_ScreenHeight. For a 1080x1920 portrait screen: 1920 * 722 / 1080 = 1283.56,
            // rounded up to 1284, and ratio = 1 / 0.5625 = 1.78.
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
            // x and y are per-axis factors of at most 1, handed to the material's _UVScale. z and
            // w stay 0.
            Vector4 tempCalc = Vector4.zero;
            tempCalc.w = 0.0f;
            tempCalc.z = 0.0f;
            tempCalc.y = 1.0f;
            tempCalc.x = 1.0f;
            if (m_BGSourceImg != null)
            {
                float tempRatio = Convert.ToSingle(m_BGSourceImg.width) / Convert.ToSingle(m_BGSourceImg.height);
                // A texture wider than the screen shrinks x; otherwise y shrinks. A 2048x1024
                // texture (2.0) on 16:9 (1.78) gives x = 0.89. A 1024x768 texture (1.33) on 16:9
                // gives y = 0.75.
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

            // RemoveAllListeners clears only listeners added from script. Listeners set in the
            // inspector on these buttons still fire alongside the handlers added here.
            m_PrevPageButton.onClick.RemoveAllListeners();
            m_NextPageButton.onClick.RemoveAllListeners();
            m_CloseButton.onClick.RemoveAllListeners();
            m_PrevPageButton.onClick.AddListener(OnPrevPageButtonClick);
            m_NextPageButton.onClick.AddListener(OnNextPageButtonClick);
            m_CloseButton.onClick.AddListener(OnCloseButtonClick);
        }

        // Update is called once per frame
        void Update()
        {
            if (m_ShowState == SHOW_STATE_SHOW)
            {
                // A left swipe goes forward and a right swipe goes back, matching the next and
                // prev buttons.
                int direction = Toolbox.RegisterComponent<TouchManager>().GetMoveDirection();
                if (direction == (int)SydeRexMoveDirection.SydeRexMoveDirectionIDLeft)
                {
                    OnNextPageButtonClick();
                }
                else if (direction == (int)SydeRexMoveDirection.SydeRexMoveDirectionIDRight)
                {
                    OnPrevPageButtonClick();
                }
            }
        }


        /// <summary>
        /// Slides in from the left: x starts at -m_ScreenWidth and moves to 0. With the curve at
        /// 0.8 halfway and a width of 1284, x is -(1 - 0.8) * 1284 = -256.8. Buttons stay disabled
        /// until the slide ends and are re-enabled before afterAction runs.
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
            // The loop's last frame stops short of ratio 1, so the position is snapped to exactly
            // 0.
            ratio = 1.0f;
            recttran.localPosition = new Vector3(0.0f, m_PosY, 0.0f);
            GetComponent<CanvasGroup>().interactable = true;
            if (afterAction != null)
                afterAction();
        }

        /// <summary>
        /// Mirror of FadeInCoroutine1, entering from the right with x going from +m_ScreenWidth
        /// down to 0.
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
        /// Slides out to the left, with x going from 0 to -value * m_ScreenWidth, and leaves the
        /// buttons disabled. afterAction runs before the object is deactivated; deactivation also
        /// stops any coroutine still running on it.
        /// </summary>
        IEnumerator FadeOutCoroutine1(Action afterAction)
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
                recttran.localPosition = new Vector3(-curvevalue, m_PosY, 0.0f);
                yield return 0;
            }
            recttran.localPosition = new Vector3(-m_ScreenWidth, m_PosY, 0.0f);
            if (afterAction != null)
                afterAction();
            gameObject.SetActive(false);
        }


        /// <summary>
        /// Mirror of FadeOutCoroutine1, leaving to the right and ending at +m_ScreenWidth.
        /// </summary>
        IEnumerator FadeOutCoroutine2(Action afterAction)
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
        /// Going back: this page leaves to the right, and page 3 is asked to enter from the left.
        /// The request travels in the intent's m_FadeInDirection, which SetIntent on these pages
        /// copies into m_FadeinDirection. The fade-out side is stored before ReplacePage, so a
        /// fade-out started from that call picks the matching side.
        /// </summary>
        void OnPrevPageButtonClick()
        {
            m_FadeoutDirection = 1;
            InstructionPageIntent newIntent = new InstructionPageIntent();
            newIntent.m_FadeInDirection = -1;
            m_ParentPageStack.ReplacePage((int)InstructionPageID.InstructionPageIDElement3, 1, newIntent);
        }
        /// <summary>
        /// Going forward: this page leaves to the left, and page 5 is asked to enter from the
        /// right.
        /// </summary>
        void OnNextPageButtonClick()
        {
            m_FadeoutDirection = -1;
            InstructionPageIntent newIntent = new InstructionPageIntent();
            newIntent.m_FadeInDirection = 1;
            m_ParentPageStack.ReplacePage((int)InstructionPageID.InstructionPageIDElement5, 1, newIntent);
        }

        void OnCloseButtonClick()
        {
            // Closing goes through the root's outer stack, not the stack this page lives in.
            m_ParentClass.CloseInstuctionPage();
        }

    }
}
