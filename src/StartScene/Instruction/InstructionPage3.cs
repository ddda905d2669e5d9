/*
 * Runs the third instruction page, built like the second one. Start crops a background texture to
 * the screen's aspect and binds the buttons. The page stack sets the entry side through SetIntent,
 * then calls StartFadeIn or StartFadeOut, which move the page horizontally with a curve-driven
 * coroutine. The next and previous handlers, whether reached by button or swipe, store the exit
 * side and then ask the stack to swap this page for page 4 or page 2.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace StartScene.Instruction
{
    public class InstructionPage3 : PageBaseClass
    {
        /// <summary>
        /// Optional background; without it, Start skips the crop setup entirely.
        /// </summary>
        public Texture2D  m_BGSourceImg;
        /// <summary>
        /// Receives the _UVScale vector from Start and becomes the RawImage's material.
        /// </summary>
        public Material   m_CropMaterial;

        RawImage     m_BGPanalImg;

        /// <summary>
        /// Time in seconds for each slide; every coroutine divides elapsed time by it to get a 0..1
        /// ratio.
        /// </summary>
        public float m_AnimTime = 0.4f;
        public AnimationCurve m_MovingCurve;

        public Button m_PrevPageButton;
        public Button m_NextPageButton;
        public Button m_CloseButton;

        private InstructionPageRoot m_ParentClass;
        private PageStackManager m_ParentPageStack;

        /// <summary>
        /// Reference height in canvas units that, scaled by the screen's aspect, yields the
        /// off-screen distance.
        /// </summary>
        private float m_ScreenHeight = 722;
        private float m_ScreenWidth  = 1284;
        /// <summary>
        /// Entry side: 1 means from the right, anything else from the left.
        /// </summary>
        private int m_FadeinDirection   = 1;
        /// <summary>
        /// Exit side: 1 means to the right, anything else to the left; the handlers set it before
        /// replacing the page.
        /// </summary>
        private int m_FadeoutDirection  = -1;

        /// <summary>
        /// Never assigned in this class, so every placement uses y = 0.
        /// </summary>
        private float m_PosY;

        public override int GetPageID()
        {
            return (int)InstructionPageID.InstructionPageIDElement3;
        }
        
        public override void OnInFocus()
        {
            // A CanvasGroup must be on this object; focus changes only input, not visibility.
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
            GetComponent<RectTransform>().localPosition = new Vector3( 0f, m_PosY, 0f );
            
            m_ShowState = SHOW_STATE_SHOW;
        }

        /// <summary>
        /// Immediate hide; the hide state also stops Update from acting on swipes.
        /// </summary>
        public override void ClosePage()
        {
            GetComponent<CanvasGroup>().interactable = false;
            gameObject.SetActive(false);
            
            m_ShowState = SHOW_STATE_HIDE;
        }
        
        /// <summary>
        /// The object is activated before StartCoroutine, which cannot run on an inactive object.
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
        /// Reads the side stored by the last handler call.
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
        /// Non-intent objects are ignored, leaving the previous direction in place.
        /// </summary>
        public override void SetIntent( object obj )
        {
            InstructionPageIntent intent = obj as InstructionPageIntent;
            if( intent != null ){
                m_FadeinDirection = intent.m_FadeInDirection;
            }
        }
        
        void Awake()
        {
            // Both components must sit on the parent's GameObject, or the close and page-change
            // handlers fail.
            m_ParentClass     = this.transform.parent.gameObject.GetComponent<InstructionPageRoot>();
            m_ParentPageStack = this.transform.parent.gameObject.GetComponent<PageStackManager>();
        }

        void Start ()
        {  
            float scaleratio = Convert.ToSingle( Screen.width ) / Convert.ToSingle( Screen.height );
            // Landscape example: 1280 by 800 gives ceil(1280 * 722 / 800) = ceil(1155.2) = 1156,
            // with scaleratio 1.6.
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
            
            // Starts at (1, 1, 0, 0). If the texture is wider in aspect than the screen, x
            // shrinks; otherwise y does. For example, a 1024 by 1024 texture on a 1.6 screen gives
            // y = 1 / 1.6 = 0.625.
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

            // Listeners added from code are removed before rebinding, so no handler is added
            // twice.
            m_NextPageButton.onClick.RemoveAllListeners();
            m_PrevPageButton.onClick.RemoveAllListeners();
            m_CloseButton.onClick.RemoveAllListeners();

            m_NextPageButton.onClick.AddListener( OnNextPageButtonClick );
            m_PrevPageButton.onClick.AddListener( OnPrevPageButtonClick );
            m_CloseButton.onClick.AddListener( OnCloseButtonClick );
        }

        void Update()
        {
            // Left swipes go forward and right swipes go back, but only while the page is marked
            // shown.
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
        /// Enters from the left: x moves from -m_ScreenWidth to 0 as one minus the curve value
        /// falls, with input disabled throughout.
        /// </summary>
        IEnumerator FadeInCoroutine1( System.Action afterAction )
        {
            GetComponent<CanvasGroup>().interactable = false;
            
            float startTime = Time.time;
            float ratio = 0f;
            float curvevalue = 0f;
            
            var recttran = GetComponent<RectTransform>();
            recttran.localPosition = new Vector3( -m_ScreenWidth, m_PosY , 0f ); 
            
            while(Time.time < (startTime + m_AnimTime))
            {
                ratio = (Time.time - startTime) / m_AnimTime;
                
                curvevalue = m_MovingCurve.Evaluate( ratio );
                curvevalue = 1f - curvevalue;
                curvevalue *= m_ScreenWidth;
                
                recttran.localPosition = new Vector3( -curvevalue, m_PosY , 0f );
                
                yield return 0;
            }

            // The loop stops on the first frame past m_AnimTime, so the final centred position is
            // set explicitly.
            ratio = 1f;
            recttran.localPosition = new Vector3( 0f, m_PosY , 0f );
            GetComponent<CanvasGroup>().interactable = true;

            if(afterAction != null){
                afterAction();
            }
        }

        /// <summary>
        /// Enters from the right, mirroring FadeInCoroutine1 with positive offsets.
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
            // Input comes back before the callback runs.
            GetComponent<CanvasGroup>().interactable = true;

            if(afterAction != null){
                afterAction();
            }
        }

        /// <summary>
        /// Exits to the left. For example, with a width of 1284 and a curve value of 0.5, x = -642,
        /// then the end is snapped to -1284.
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
            
            if(afterAction != null){
                afterAction();
            }
            
            // Deactivation comes after the callback, so the callback still sees an active object.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Exits to the right, mirroring FadeOutCoroutine1.
        /// </summary>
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
        /// Forward to page 4: this page slides out left while the new one enters from the right.
        /// </summary>
        void OnNextPageButtonClick()
        {
            m_FadeoutDirection = -1;

            InstructionPageIntent intent = new InstructionPageIntent();
            intent.m_FadeInDirection = 1;
            m_ParentPageStack.ReplacePage( (int)InstructionPageID.InstructionPageIDElement4, 1, intent );
        }
        
        /// <summary>
        /// Back to page 2: this page slides out right while the new one enters from the left.
        /// </summary>
        void OnPrevPageButtonClick()
        {
            m_FadeoutDirection = 1;

            InstructionPageIntent intent = new InstructionPageIntent();
            intent.m_FadeInDirection = -1;
            m_ParentPageStack.ReplacePage( (int)InstructionPageID.InstructionPageIDElement2, 1, intent );
        }
        
        void OnCloseButtonClick()
        {
            m_ParentClass.CloseInstuctionPage();
        }
    }
}
