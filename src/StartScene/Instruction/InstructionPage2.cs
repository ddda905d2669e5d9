/*
 * Runs the second instruction page, which sits in a page stack. Start fits a background texture to
 * the screen's aspect and wires the next, previous and close buttons. The stack calls SetIntent to
 * pick which side the page enters from, then StartFadeIn or StartFadeOut. Each of those starts a
 * coroutine that slides the RectTransform horizontally along m_MovingCurve over m_AnimTime
 * seconds. Button handlers and swipes record the exit side in m_FadeoutDirection before asking the
 * stack to replace this page, so the later fade-out leaves in the matching direction.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace StartScene.Instruction
{
    public class InstructionPage2 : PageBaseClass
    {
        /// <summary>
        /// Background texture; when null, Start leaves the RawImage's material and texture as they
        /// are.
        /// </summary>
        public Texture2D  m_BGSourceImg;
        public Material   m_CropMaterial;

        RawImage     m_BGPanalImg;

        /// <summary>
        /// Slide duration in seconds; at zero every while loop is skipped and the page jumps
        /// straight to its end position.
        /// </summary>
        public float m_AnimTime = 0.4f;
        /// <summary>
        /// Maps elapsed fraction 0..1 to travel fraction; fade-ins use one minus its value, so a
        /// curve rising from 0 to 1 shrinks the offset from full width to 0.
        /// </summary>
        public AnimationCurve m_MovingCurve;

        public Button m_NextPageButton;
        public Button m_PrevPageButton;
        public Button m_CloseButton;

        private InstructionPageRoot m_ParentClass;
        private PageStackManager m_ParentPageStack;

        private float m_ScreenHeight = 722;
        /// <summary>
        /// Distance that puts the page fully off screen; the initial value is replaced in Start.
        /// </summary>
        private float m_ScreenWidth  = 1284;
        /// <summary>
        /// 1 enters from the right, any other value from the left; overwritten by SetIntent.
        /// </summary>
        private int m_FadeinDirection   = 1;
        /// <summary>
        /// 1 leaves to the right, any other value to the left; set by the handlers before they call
        /// ReplacePage.
        /// </summary>
        private int m_FadeoutDirection  = -1;

        /// <summary>
        /// Vertical position used for every placement; this class never assigns it, so it stays 0.
        /// </summary>
        private float m_PosY;

        public override int GetPageID()
        {
            return (int)InstructionPageID.InstructionPageIDElement2;
        }
        
        public override void OnInFocus()
        {
            GetComponent<CanvasGroup>().interactable = true;
        }

        public override void OnLostFocus()
        {
            GetComponent<CanvasGroup>().interactable = false;
        }

        /// <summary>
        /// Places the page centred at once, without animation, and marks it shown so Update starts
        /// reading swipes.
        /// </summary>
        public override void ShowPage()
        {
            gameObject.SetActive(true);
            GetComponent<CanvasGroup>().interactable = true;
            GetComponent<RectTransform>().localPosition = new Vector3( 0f, m_PosY, 0f );
            
            m_ShowState = SHOW_STATE_SHOW;
        }

        public override void ClosePage()
        {
            GetComponent<CanvasGroup>().interactable = false;
            gameObject.SetActive(false);
            
            m_ShowState = SHOW_STATE_HIDE;
        }
        
        /// <summary>
        /// The object is activated first because a coroutine cannot be started on an inactive
        /// GameObject; the page counts as shown from the start of the slide, not its end.
        /// </summary>
        public override void StartFadeIn( System.Action endAction )
        {
            gameObject.SetActive(true);
            
            if( m_FadeinDirection == 1 ){
                StartCoroutine( FadeInCoroutine2( endAction ) );
            }else{
                StartCoroutine( FadeInCoroutine1( endAction ) );
            }
            
            m_ShowState = SHOW_STATE_SHOW;
        }

        /// <summary>
        /// The page is marked hidden immediately, so swipes are ignored while it slides out.
        /// </summary>
        public override void StartFadeOut( System.Action endAction )
        {
            if( m_FadeoutDirection == 1 ){
                StartCoroutine( FadeOutCoroutine2( endAction ) );
            }else{
                StartCoroutine( FadeOutCoroutine1( endAction ) );
            }
            
            m_ShowState = SHOW_STATE_HIDE;
        }
        
        /// <summary>
        /// Any other object type is ignored and the previous direction is kept.
        /// </summary>
        public override void SetIntent( object obj )
        {
            InstructionPageIntent intent = obj as InstructionPageIntent;
            if( intent != null ){
                m_FadeinDirection = intent.m_FadeInDirection;
            }
        }

        /// <summary>
        /// Needs a parent whose GameObject carries both InstructionPageRoot and PageStackManager.
        /// </summary>
        void Awake()
        {
            m_ParentClass     = this.transform.parent.gameObject.GetComponent<InstructionPageRoot>();
            m_ParentPageStack = this.transform.parent.gameObject.GetComponent<PageStackManager>();
        }

        void Start ()
        {  
            float scaleratio = Convert.ToSingle( Screen.width ) / Convert.ToSingle( Screen.height );
            // Portrait example: 1080 by 1920 gives ceil(1920 * 722 / 1080) = ceil(1283.56) = 1284,
            // and scaleratio becomes 1920 / 1080, about 1.78, so it is always long side over short
            // side.
            if ( Screen.width < Screen.height)
            {
                m_ScreenWidth = (Convert.ToSingle(Screen.height) * m_ScreenHeight);
                m_ScreenWidth = Mathf.Ceil( m_ScreenWidth/Convert.ToSingle(Screen.width) );
                scaleratio = 1f/scaleratio;
            }else{
                m_ScreenWidth = (Convert.ToSingle(Screen.width) * m_ScreenHeight);
                m_ScreenWidth = Mathf.Ceil( m_ScreenWidth/Convert.ToSingle(Screen.height) );
            }
            

            m_BGPanalImg = GetComponent<RawImage>();

            // UV scale (x, y, 0, 0) starts at (1, 1), and only the axis on which the texture is
            // relatively longer is shrunk. For example, a 2048 by 1024 texture (ratio 2) on a 16:9
            // screen gives x = 1.78 / 2, about 0.89.
            Vector4 pr = Vector4.zero;
            pr.w = 0f;
            pr.z = 0f;
            pr.y = 1f;
            pr.x = 1f;
            if( m_BGSourceImg != null ){
                float ratio = Convert.ToSingle( m_BGSourceImg.width ) / Convert.ToSingle( m_BGSourceImg.height );
                if( ratio > scaleratio ){
                    pr.x = scaleratio / ratio;
                }else{
                    pr.y = ratio / scaleratio;
                }
                m_CropMaterial.SetVector( "_UVScale", pr );
                m_BGPanalImg.material = m_CropMaterial;
                    
                m_BGPanalImg.texture = m_BGSourceImg;
            }

            // Clearing the code-added listeners first stops each handler from being registered
            // twice.
            m_NextPageButton.onClick.RemoveAllListeners();
            m_PrevPageButton.onClick.RemoveAllListeners();
            m_CloseButton.onClick.RemoveAllListeners();

            m_NextPageButton.onClick.AddListener( OnNextPageButtonClick );
            m_PrevPageButton.onClick.AddListener( OnPrevPageButtonClick );
            m_CloseButton.onClick.AddListener( OnCloseButtonClick );
        }

        /// <summary>
        /// While shown, a left swipe acts like the next button and a right swipe like the previous
        /// one.
        /// </summary>
        void Update()
        {
            if( m_ShowState == SHOW_STATE_SHOW )
            {
                int direction = Toolbox.RegisterComponent<TouchManager>().GetMoveDirection();
                if( direction == (int)SydeRexMoveDirection.SydeRexMoveDirectionIDLeft ){
                    OnNextPageButtonClick();
                }else if( direction == (int)SydeRexMoveDirection.SydeRexMoveDirectionIDRight ){
                    OnPrevPageButtonClick();
                }
            }
        }

        /// <summary>
        /// Slides in from the left with input disabled. For example, with a width of 1284 and a
        /// curve value of 0.25, x = -(1 - 0.25) * 1284 = -963.
        /// </summary>
        IEnumerator FadeInCoroutine1( System.Action afterAction )
        {
            GetComponent<CanvasGroup>().interactable = false;
            
            float startTime = Time.time;
            float ratio = 0f;
            float curvevalue = 0f;

            var recttran = GetComponent<RectTransform>();
            recttran.localPosition = new Vector3( -m_ScreenWidth, m_PosY , 0f ); 

            // The last frame usually ends before the ratio reaches 1, so the position is snapped
            // to 0 after the loop.
            while(Time.time < (startTime + m_AnimTime))
            {
                ratio = (Time.time - startTime) / m_AnimTime;

                curvevalue = m_MovingCurve.Evaluate( ratio );
                curvevalue = 1f - curvevalue;
                curvevalue *= m_ScreenWidth;
                
                recttran.localPosition = new Vector3( -curvevalue, m_PosY , 0f );
                
                yield return 0;
            }

            ratio = 1f;
            recttran.localPosition = new Vector3( 0f, m_PosY , 0f );
            GetComponent<CanvasGroup>().interactable = true;

            if(afterAction != null){
                afterAction();
            }
        }

        /// <summary>
        /// Same as FadeInCoroutine1 but entering from +m_ScreenWidth on the right.
        /// </summary>
        IEnumerator FadeInCoroutine2( System.Action afterAction )
        {
            GetComponent<CanvasGroup>().interactable = false;
            
            float startTime = Time.time;
            float ratio = 0f;
            float curvevalue = 0f;
            
            var recttran = GetComponent<RectTransform>();
            recttran.localPosition = new Vector3( m_ScreenWidth, m_PosY , 0f ); 
            
            while(Time.time < (startTime + m_AnimTime))
            {
                ratio = (Time.time - startTime) / m_AnimTime;
                
                curvevalue = m_MovingCurve.Evaluate( ratio );
                curvevalue = 1f - curvevalue;
                curvevalue *= m_ScreenWidth;
                
                recttran.localPosition = new Vector3( curvevalue, m_PosY , 0f );
                
                yield return 0;
            }

            ratio = 1f;
            recttran.localPosition = new Vector3( 0f, m_PosY , 0f );
            GetComponent<CanvasGroup>().interactable = true;

            if(afterAction != null){
                afterAction();
            }
        }

        /// <summary>
        /// Slides out to the left: x runs from 0 to -curve * m_ScreenWidth, then is set exactly to
        /// -m_ScreenWidth.
        /// </summary>
        IEnumerator FadeOutCoroutine1( System.Action afterAction )
        {
            float startTime = Time.time;
            GetComponent<CanvasGroup>().interactable = false;
            
            float ratio = 0f;
            float curvevalue = 0f;
            
            var recttran = GetComponent<RectTransform>();
            recttran.localPosition = new Vector3( 0f, m_PosY , 0f ); 

            while(Time.time < (startTime + m_AnimTime)){
                ratio = (Time.time - startTime) / m_AnimTime;
                
                curvevalue = m_MovingCurve.Evaluate( ratio );
                curvevalue *= m_ScreenWidth;

                recttran.localPosition = new Vector3( -curvevalue, m_PosY , 0f );
                
                yield return 0;
            }

            recttran.localPosition = new Vector3( -m_ScreenWidth, m_PosY , 0f );
            
            // The callback runs while the object is still active; deactivation happens afterwards.
            if(afterAction != null){
                afterAction();
            }
            
            gameObject.SetActive(false);
        }

        IEnumerator FadeOutCoroutine2( System.Action afterAction )
        {
            float startTime = Time.time;
            GetComponent<CanvasGroup>().interactable = false;
            
            float ratio = 0f;
            float curvevalue = 0f;
            
            var recttran = GetComponent<RectTransform>();
            recttran.localPosition = new Vector3( 0f, m_PosY , 0f ); 

            while(Time.time < (startTime + m_AnimTime)){
                ratio = (Time.time - startTime) / m_AnimTime;
                
                curvevalue = m_MovingCurve.Evaluate( ratio );
                curvevalue *= m_ScreenWidth;
                
                recttran.localPosition = new Vector3( curvevalue, m_PosY , 0f );
                
                yield return 0;
            }

            recttran.localPosition = new Vector3( m_ScreenWidth, m_PosY , 0f );
            
            if(afterAction != null){
                afterAction();
            }
            
            gameObject.SetActive(false);
        }

        
        /// <summary>
        /// This page leaves to the left, and page 3 is told to enter from the right.
        /// </summary>
        void OnNextPageButtonClick()
        {
            m_FadeoutDirection = -1;
            
            InstructionPageIntent intent = new InstructionPageIntent();
            intent.m_FadeInDirection = 1;
            m_ParentPageStack.ReplacePage( (int)InstructionPageID.InstructionPageIDElement3, 1, intent );
        }
        
        /// <summary>
        /// This page leaves to the right, and page 1 enters from the left.
        /// </summary>
        void OnPrevPageButtonClick()
        {
            m_FadeoutDirection = 1;
            
            InstructionPageIntent intent = new InstructionPageIntent();
            intent.m_FadeInDirection = -1;
            m_ParentPageStack.ReplacePage( (int)InstructionPageID.InstructionPageIDElement1, 1, intent );
        }
        
        void OnCloseButtonClick()
        {
            m_ParentClass.CloseInstuctionPage();
        }
    }
}
