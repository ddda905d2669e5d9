/*
 * Drives a welcome page in a stacked page system, built around four button groups (sign in, sign
 * up, trial, instructions) whose parent roots move and scale between a show pose and a hide pose.
 * ShowPage and ClosePage snap the roots to a pose, and the fade coroutines animate them over
 * m_FadeTime along m_FadeCurve. A PageStackManager found on the hierarchy root in Awake takes
 * navigation requests from the button handlers and from SetIntent, which can also send the user
 * straight to a login, sign-up or sign-in page. A phone number from the intent is kept in
 * m_SavedPhoneNumber and handed to sign-in. The page's CanvasGroup gates input: it is switched off
 * when a fade starts or focus is lost, and back on when focus returns, ShowPage runs or a fade-in
 * completes.
 */
namespace StartScene
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;

    /// <summary>
    /// m_ShowState and the SHOW_STATE constants are not declared here, so they come from
    /// PageBaseClass.
    /// </summary>
    public class UserLogRootPage : PageBaseClass
    {
        /// <summary>
        /// Taken from this page's own RawImage in Awake.
        /// </summary>
        private RawImage m_BGPanalImg;

        public Texture2D m_BGSourceImg;

        public Material m_CropMaterial;

        /// <summary>
        /// Awake replaces each button's listeners. Each button's parent RectTransform is the root
        /// that the animations move and scale.
        /// </summary>
        public Button m_SignUpButton;
        public Button m_SignInButton;

        public Button m_TrialButton;

        public Button m_InstructButton;

        /// <summary>
        /// Each Vector4 packs two 2D points for one button root: x,y is the shown local position
        /// and z,w the hidden one, and z of the resulting Vector3 is fixed at 0. For example, (0,
        /// -100, 0, -400) shows the root at (0,-100) and hides it at (0,-400).
        /// </summary>
        public Vector4 m_SigninRootAnimPos;
        public Vector4 m_SignupRootAnimPos;
        public Vector4 m_TrialRootAnimPos;
        public Vector4 m_InstructRootAnimPos;

        /// <summary>
        /// Same packing for local scale: x,y is shown and z,w is hidden, with the Vector3 z fixed
        /// at 1. For example, (1, 1, 0.5, 0.5) shrinks the root to half size when hidden.
        /// </summary>
        public Vector4 m_SigninRootAnimScale;
        public Vector4 m_SignupRootAnimScale;
        public Vector4 m_TrialRootAnimScale;
        public Vector4 m_InstructRootAnimScale;

        /// <summary>
        /// Resolved in Awake from the root of the hierarchy. All PushPage and ReplacePage calls go
        /// through it, so it must sit on the root object or every navigation handler would throw.
        /// </summary>
        private PageStackManager m_ParentPageManager;

        /// <summary>
        /// Covers the button area only. SetIntent ids 100 and 101 set its alpha and interactable
        /// flag separately from the page-level group.
        /// </summary>
        public CanvasGroup m_ButtonCanvasGroup;

        /// <summary>
        /// The page's own CanvasGroup, cached in Awake. Each fade coroutine turns its interactable
        /// flag off at the start so clicks can't land mid-animation.
        /// </summary>
        private CanvasGroup m_CanvasGroup;

        /// <summary>
        /// Read at elapsed/m_FadeTime, which stays in [0,1) while a fade loop runs. The fade-out
        /// reads it at 1 minus that value, so one curve drives both directions.
        /// </summary>
        public AnimationCurve m_FadeCurve;      //Y为渐变动画state值,X为进度条

        /// <summary>
        /// If this is zero or negative, every fade loop is skipped and the final pose or alpha is
        /// set at once, so no division by it happens.
        /// </summary>
        public float m_FadeTime = 0.6f;         //渐变动画时间

        /// <summary>
        /// Filled from the last MainPageButtonIntent and cleared when SetIntent gets anything else,
        /// null included. Both SetIntent and OpenSignInPages pass it on to the sign-in page.
        /// </summary>
        private string m_SavedPhoneNumber = string.Empty;

        public override int GetPageID()
        {
            return (int)SCENE_STATUS.STATUS_WELCOME_PAGE;
        }

        /// <summary>
        /// Focus changes only toggle input, and the visuals stay as they are.
        /// </summary>
        public override void OnInFocus()
        {
            EnableButton();
        }

        public override void OnLostFocus()
        {
            DisableButton();
        }

        /// <summary>
        /// Instant counterpart of StartFadeIn: the page becomes active, opaque and interactable,
        /// and the button roots jump to the show pose.
        /// </summary>
        public override void ShowPage()
        {
            gameObject.SetActive(true);
            GetComponent<CanvasGroup>().interactable = true;
            GetComponent<CanvasGroup>().alpha = 1;
            ShowPageEle();
            m_ShowState = SHOW_STATE_SHOW;
        }

        /// <summary>
        /// Instant counterpart of StartFadeOut. Alpha goes to 0 here, which is why FadeInCoroutine
        /// resets it to 1 before animating.
        /// </summary>
        public override void ClosePage()
        {
            GetComponent<CanvasGroup>().interactable = false;
            GetComponent<CanvasGroup>().alpha = 0f;
            ClosePageEle();
            gameObject.SetActive(false);
            m_ShowState = SHOW_STATE_HIDE;
        }

        public override void StartFadeIn(System.Action endAction)
        {
            // Has to come before StartCoroutine, because Unity will not start a coroutine on an
            // inactive GameObject.
            gameObject.SetActive(true);
            StartCoroutine(FadeInCoroutine(endAction));
            // The state flips right away while the animation still has m_FadeTime to run, so
            // endAction is the only sign that it has finished.
            m_ShowState = SHOW_STATE_SHOW;
        }

        public override void StartFadeOut(System.Action endAction)
        {
            // Nothing activates the object here, so the page must already be active.
            // FadeOutCoroutine deactivates it after calling endAction.
            StartCoroutine(FadeOutCoroutine(endAction));
            m_ShowState = SHOW_STATE_HIDE;
        }

        /// <summary>
        /// Only a MainPageButtonIntent is acted on, and its m_StartButtonPageID picks the branch.
        /// An id that matches no branch still saves the phone number but does nothing else.
        /// </summary>
        public override void SetIntent(System.Object obj)
        {
            MainPageButtonIntent mainPageIntent = obj as MainPageButtonIntent;

            if (mainPageIntent != null)
            {
                m_SavedPhoneNumber = mainPageIntent.m_PhoneNumber;
                Debug.Log("PhoneNumber:" + m_SavedPhoneNumber);

                // Login replaces this page on the stack. Sign-up and sign-in below are pushed on
                // top of it instead, so this page stays beneath them.
                if (mainPageIntent.m_StartButtonPageID == (int)SCENE_STATUS.STATUS_LOGIN_PAGE)
                {
                    m_ParentPageManager.ReplacePage(mainPageIntent.m_StartButtonPageID);
                }
                else if (mainPageIntent.m_StartButtonPageID == (int)SCENE_STATUS.STATUS_SIGNUP)
                {
                    // Only this path sets m_bShowBackButton. OpenSignUpPages replaces this page
                    // and leaves the intent's fields unset.
                    StartScene.SignUp.SignupPageIntent signupIntent = new StartScene.SignUp.SignupPageIntent()
                    {
                        m_bShowBackButton = true
                    };
                    m_ParentPageManager.PushPage(mainPageIntent.m_StartButtonPageID, 0, signupIntent);
                }
                else if (mainPageIntent.m_StartButtonPageID == (int)SCENE_STATUS.STATUS_SINGIN)
                {
                    // The number just saved from this intent prefills sign-in, and the password
                    // starts empty.
                    StartScene.SignIn.SigninPageIntent signinIntent = new StartScene.SignIn.SigninPageIntent()
                    {
                        m_PhoneNumber = m_SavedPhoneNumber,
                        m_Password = string.Empty
                    };
                    m_ParentPageManager.PushPage(mainPageIntent.m_StartButtonPageID, 0, signinIntent);
                }
                else if (mainPageIntent.m_StartButtonPageID == 100)
                {
                    m_ButtonCanvasGroup.alpha = 1;
                    m_ButtonCanvasGroup.interactable = true;
                }
				//fade in
                else if (mainPageIntent.m_StartButtonPageID == 101)
                {
                    m_ButtonCanvasGroup.alpha = 1;
                    m_ButtonCanvasGroup.interactable = false;
                    StartCoroutine(FadeInCoroutine(FadeInButtonEnd));
                }
            }
            else
            {
                // A null or foreign intent forgets any earlier number, so a later sign-in opens
                // with the field blank.
                m_SavedPhoneNumber = string.Empty;
            }
        }


        void Awake()
        {
            // GetComponent returns null here if the top object of this hierarchy has no
            // PageStackManager.
            m_ParentPageManager = transform.root.gameObject.GetComponent<PageStackManager>();

            // RemoveAllListeners clears only listeners added from script, not persistent calls set
            // in the Inspector. Each button therefore ends up with exactly one script handler.
            m_SignUpButton.onClick.RemoveAllListeners();
            m_SignUpButton.onClick.AddListener(OpenSignUpPages);

            m_SignInButton.onClick.RemoveAllListeners();
            m_SignInButton.onClick.AddListener(OpenSignInPages);


            m_TrialButton.onClick.RemoveAllListeners();
            m_TrialButton.onClick.AddListener(OnTrialButton);

            m_InstructButton.onClick.RemoveAllListeners();
            m_InstructButton.onClick.AddListener(OnInstructButtonClick);

            // This is the same component that GetComponent<CanvasGroup>() returns in ShowPage,
            // ClosePage and the focus handlers.
            m_CanvasGroup = GetComponent<CanvasGroup>();
            m_BGPanalImg = GetComponent<RawImage>();
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }
        /// <summary>
        /// Runs as the end action of the trial fade-out, so the scene change starts only after the
        /// buttons have moved away. LoadDatasetCoroutine() only builds the iterator here, and its
        /// body runs when the transit script advances it.
        /// </summary>
        private void TransitScene()
        {
            Toolbox.RegisterComponent<SceneTransitScript>().StartTransitToScene_trial((int)SCENE_STATUS.STATUS_MAIN, LoadDatasetCoroutine(), 0, 0, 0);
        }

        private void OnTrialButton()
        {
            // Set before the fade starts, so the level is already in place when TransitScene runs.
            Toolbox.Instance.m_UserLevel = 1;

            StartCoroutine(FadeOutCoroutine(TransitScene));
        }

        /// <summary>
        /// Nothing runs until the first MoveNext. Then GenProductLoadList(true) runs synchronously,
        /// a false result is only logged, and the iterator yields one frame and ends.
        /// </summary>
        private IEnumerator LoadDatasetCoroutine()
        {
            bool bResult = Toolbox.Instance.GenProductLoadList(true);
            if (bResult == false)
            {
                Debug.Log("LoaddatasetGroupEnd!");
            }
            yield return null;
        }

        /// <summary>
        /// End action for SetIntent id 101. FadeInCoroutine has already re-enabled the page group,
        /// and this re-enables the button group that SetIntent had locked.
        /// </summary>
        private void FadeInButtonEnd()
        {
            Debug.Log("ButtonFadeEnd");
             m_ButtonCanvasGroup.interactable = true;
        }

        /// <summary>
        /// Fades only the button group's alpha, as 1 minus the curve, then forces it to 0. The
        /// page-level group is left non-interactable when this ends.
        /// </summary>
        private IEnumerator FadeOutButtonCoroutine(System.Action afteraction)
        {
            m_CanvasGroup.interactable = false;

            float starttime = Time.time;
            float ratio = 0.0f;
            float curvevalue = 0.0f;
            while (Time.time - starttime < m_FadeTime)
            {
                ratio = (Time.time - starttime) / m_FadeTime;
                curvevalue = m_FadeCurve.Evaluate(ratio);

                m_ButtonCanvasGroup.alpha = 1.0f - curvevalue;

                yield return null;
            }

            m_ButtonCanvasGroup.alpha = 0.0f;

            if (afteraction != null)
            {
                afteraction();

            }
        }
        /// <summary>
        /// Mirror of FadeOutButtonCoroutine: alpha follows the curve directly, is then forced to 1,
        /// and the page group becomes interactable again before afteraction runs.
        /// </summary>
        private IEnumerator FadeInButtonCoroutine(System.Action afteraction)
        {
            m_CanvasGroup.interactable = false;

            float starttime = Time.time;
            float ratio = 0.0f;
            float curvevalue = 0.0f;
            // Elapsed time comes from Time.time, which does not advance while Time.timeScale is 0,
            // so these loops wait until time resumes.
            while (Time.time - starttime < m_FadeTime)
            {
                ratio = (Time.time - starttime) / m_FadeTime;
                curvevalue = m_FadeCurve.Evaluate(ratio);

                m_ButtonCanvasGroup.alpha = curvevalue;

                yield return null;
            }

            m_ButtonCanvasGroup.alpha = 1.0f;
            m_CanvasGroup.interactable = true;
            if (afteraction != null)
            {
                afteraction();

            }
        }




        /// <summary>
        /// A push, in contrast to the sign-in and sign-up buttons, which replace this page.
        /// </summary>
        private void OnInstructButtonClick()
        {
            // Pushes the guide on top of this page, leaving this page on the stack.
            m_ParentPageManager.PushPage(PAGE_INDEX.INSTRUCTIONS);
        }

        /// <summary>
        /// Sets the user level to LEVEL_NONEED, then replaces this page with sign-in, prefilled
        /// with any saved phone number and an empty password.
        /// </summary>
        private void OpenSignInPages()
        {
            Toolbox.Instance.m_UserLevel = (int)USERLEVEL.LEVEL_NONEED;

            StartScene.SignIn.SigninPageIntent signinIntent = new StartScene.SignIn.SigninPageIntent()
            {
                m_PhoneNumber = m_SavedPhoneNumber,
                m_Password = string.Empty
            };
            m_ParentPageManager.ReplacePage((int)SCENE_STATUS.STATUS_SINGIN, 1, signinIntent);
        }
        /// <summary>
        /// Replaces this page with sign-up and sets no intent fields, unlike the SetIntent path,
        /// which sets m_bShowBackButton.
        /// </summary>
        private void OpenSignUpPages()
        {
            StartScene.SignUp.SignupPageIntent signupIntent = new StartScene.SignUp.SignupPageIntent()
            {
            };
            m_ParentPageManager.ReplacePage((int)SCENE_STATUS.STATUS_SIGNUP, 1, signupIntent);
        }

        /// <summary>
        /// Both toggle the page-level CanvasGroup, which switches every child button at once.
        /// </summary>
        private void DisableButton()
        {
            GetComponent<CanvasGroup>().interactable = false;
        }

        private void EnableButton()
        {
            GetComponent<CanvasGroup>().interactable = true;
        }
        /// <summary>
        /// Snaps all four button roots to their show pose. Only the sign-in root is re-activated,
        /// while the others are moved but keep their active state, and ClosePageEle likewise
        /// deactivates only the sign-in root.
        /// </summary>
        private void ShowPageEle()
        {
            var signinRootRT = m_SignInButton.transform.parent.GetComponent<RectTransform>();
            var signupRootRT = m_SignUpButton.transform.parent.GetComponent<RectTransform>();
            var trialRootRT = m_TrialButton.transform.parent.GetComponent<RectTransform>();
            var instructRootRT = m_InstructButton.transform.parent.GetComponent<RectTransform>();

            // Every helper and coroutine builds both poses from the same Vector4 fields, so
            // editing a field changes snapping and animation together.
            Vector3 signinRootHidePos = new Vector3(m_SigninRootAnimPos.z, m_SigninRootAnimPos.w, 0);
            Vector3 signinRootShowPos = new Vector3(m_SigninRootAnimPos.x, m_SigninRootAnimPos.y, 0);
            Vector3 signinRootHideScale = new Vector3(m_SigninRootAnimScale.z, m_SigninRootAnimScale.w, 1);
            Vector3 signinRootShowScale = new Vector3(m_SigninRootAnimScale.x, m_SigninRootAnimScale.y, 1);

            Vector3 signupRootHidePos = new Vector3(m_SignupRootAnimPos.z, m_SignupRootAnimPos.w, 0);
            Vector3 signupRootShowPos = new Vector3(m_SignupRootAnimPos.x, m_SignupRootAnimPos.y, 0);
            Vector3 signupRootHideScale = new Vector3(m_SignupRootAnimScale.z, m_SignupRootAnimScale.w, 1);
            Vector3 signupRootShowScale = new Vector3(m_SignupRootAnimScale.x, m_SignupRootAnimScale.y, 1);

            Vector3 trialRootHidePos = new Vector3(m_TrialRootAnimPos.z, m_TrialRootAnimPos.w, 0);
            Vector3 trialRootShowPos = new Vector3(m_TrialRootAnimPos.x, m_TrialRootAnimPos.y, 0);
            Vector3 trialRootHideScale = new Vector3(m_TrialRootAnimScale.z, m_TrialRootAnimScale.w, 1);
            Vector3 trialRootShowScale = new Vector3(m_TrialRootAnimScale.x, m_TrialRootAnimScale.y, 1);

            Vector3 instructRootHidePos = new Vector3(m_InstructRootAnimPos.z, m_InstructRootAnimPos.w, 0);
            Vector3 instructRootShowPos = new Vector3(m_InstructRootAnimPos.x, m_InstructRootAnimPos.y, 0);
            Vector3 instructRootHideScale = new Vector3(m_InstructRootAnimScale.z, m_InstructRootAnimScale.w, 1);
            Vector3 instructRootShowScale = new Vector3(m_InstructRootAnimScale.x, m_InstructRootAnimScale.y, 1);

            signinRootRT.gameObject.SetActive(true);
            signinRootRT.localPosition = signinRootShowPos;
            signinRootRT.localScale = signinRootShowScale;
            signupRootRT.localPosition = signupRootShowPos;
            signupRootRT.localScale = signupRootShowScale;
            trialRootRT.localPosition = trialRootShowPos;
            trialRootRT.localScale = trialRootShowScale;
            instructRootRT.localPosition = instructRootShowPos;
            instructRootRT.localScale = instructRootShowScale;
        }

        /// <summary>
        /// Snaps the roots to the hide pose, the same pose FadeInCoroutine starts from.
        /// </summary>
        private void ClosePageEle()
        {
            var signinRootRT = m_SignInButton.transform.parent.GetComponent<RectTransform>();
            var signupRootRT = m_SignUpButton.transform.parent.GetComponent<RectTransform>();
            var trialRootRT = m_TrialButton.transform.parent.GetComponent<RectTransform>();
            var instructRootRT = m_InstructButton.transform.parent.GetComponent<RectTransform>();

            Vector3 signinRootHidePos = new Vector3(m_SigninRootAnimPos.z, m_SigninRootAnimPos.w, 0);
            Vector3 signinRootShowPos = new Vector3(m_SigninRootAnimPos.x, m_SigninRootAnimPos.y, 0);
            Vector3 signinRootHideScale = new Vector3(m_SigninRootAnimScale.z, m_SigninRootAnimScale.w, 1);
            Vector3 signinRootShowScale = new Vector3(m_SigninRootAnimScale.x, m_SigninRootAnimScale.y, 1);

            Vector3 signupRootHidePos = new Vector3(m_SignupRootAnimPos.z, m_SignupRootAnimPos.w, 0);
            Vector3 signupRootShowPos = new Vector3(m_SignupRootAnimPos.x, m_SignupRootAnimPos.y, 0);
            Vector3 signupRootHideScale = new Vector3(m_SignupRootAnimScale.z, m_SignupRootAnimScale.w, 1);
            Vector3 signupRootShowScale = new Vector3(m_SignupRootAnimScale.x, m_SignupRootAnimScale.y, 1);

            Vector3 trialRootHidePos = new Vector3(m_TrialRootAnimPos.z, m_TrialRootAnimPos.w, 0);
            Vector3 trialRootShowPos = new Vector3(m_TrialRootAnimPos.x, m_TrialRootAnimPos.y, 0);
            Vector3 trialRootHideScale = new Vector3(m_TrialRootAnimScale.z, m_TrialRootAnimScale.w, 1);
            Vector3 trialRootShowScale = new Vector3(m_TrialRootAnimScale.x, m_TrialRootAnimScale.y, 1);

            Vector3 instructRootHidePos = new Vector3(m_InstructRootAnimPos.z, m_InstructRootAnimPos.w, 0);
            Vector3 instructRootShowPos = new Vector3(m_InstructRootAnimPos.x, m_InstructRootAnimPos.y, 0);
            Vector3 instructRootHideScale = new Vector3(m_InstructRootAnimScale.z, m_InstructRootAnimScale.w, 1);
            Vector3 instructRootShowScale = new Vector3(m_InstructRootAnimScale.x, m_InstructRootAnimScale.y, 1);

            signinRootRT.localPosition = signinRootHidePos;
            signinRootRT.localScale = signinRootHideScale;
            signinRootRT.gameObject.SetActive(false);
            signupRootRT.localPosition = signupRootHidePos;
            signupRootRT.localScale = signupRootHideScale;
            trialRootRT.localPosition = trialRootHidePos;
            trialRootRT.localScale = trialRootHideScale;
            instructRootRT.localPosition = instructRootHidePos;
            instructRootRT.localScale = instructRootHideScale;
        }
        /// <summary>
        /// Moves and scales the four roots from the hide pose to the show pose by curve value. Page
        /// alpha stays at 1 throughout, so the entrance is motion and scale only.
        /// </summary>
        private IEnumerator FadeInCoroutine(System.Action afteraction)
        {
            m_CanvasGroup.interactable = false;

            // ClosePage leaves alpha at 0, and without this reset the roots would animate while
            // invisible.
            m_CanvasGroup.alpha = 1;


            float starttime = Time.time;
            float ratio = 0.0f;
            float curvevalue = 0.0f;

            var signinRootRT = m_SignInButton.transform.parent.GetComponent<RectTransform>();
            var signupRootRT = m_SignUpButton.transform.parent.GetComponent<RectTransform>();
            var trialRootRT = m_TrialButton.transform.parent.GetComponent<RectTransform>();
            var instructRootRT = m_InstructButton.transform.parent.GetComponent<RectTransform>();

            Vector3 signinRootHidePos = new Vector3(m_SigninRootAnimPos.z, m_SigninRootAnimPos.w, 0);
            Vector3 signinRootShowPos = new Vector3(m_SigninRootAnimPos.x, m_SigninRootAnimPos.y, 0);
            Vector3 signinRootHideScale = new Vector3(m_SigninRootAnimScale.z, m_SigninRootAnimScale.w, 1);
            Vector3 signinRootShowScale = new Vector3(m_SigninRootAnimScale.x, m_SigninRootAnimScale.y, 1);

            Vector3 signupRootHidePos = new Vector3(m_SignupRootAnimPos.z, m_SignupRootAnimPos.w, 0);
            Vector3 signupRootShowPos = new Vector3(m_SignupRootAnimPos.x, m_SignupRootAnimPos.y, 0);
            Vector3 signupRootHideScale = new Vector3(m_SignupRootAnimScale.z, m_SignupRootAnimScale.w, 1);
            Vector3 signupRootShowScale = new Vector3(m_SignupRootAnimScale.x, m_SignupRootAnimScale.y, 1);

            Vector3 trialRootHidePos = new Vector3(m_TrialRootAnimPos.z, m_TrialRootAnimPos.w, 0);
            Vector3 trialRootShowPos = new Vector3(m_TrialRootAnimPos.x, m_TrialRootAnimPos.y, 0);
            Vector3 trialRootHideScale = new Vector3(m_TrialRootAnimScale.z, m_TrialRootAnimScale.w, 1);
            Vector3 trialRootShowScale = new Vector3(m_TrialRootAnimScale.x, m_TrialRootAnimScale.y, 1);

            Vector3 instructRootHidePos = new Vector3(m_InstructRootAnimPos.z, m_InstructRootAnimPos.w, 0);
            Vector3 instructRootShowPos = new Vector3(m_InstructRootAnimPos.x, m_InstructRootAnimPos.y, 0);
            Vector3 instructRootHideScale = new Vector3(m_InstructRootAnimScale.z, m_InstructRootAnimScale.w, 1);
            Vector3 instructRootShowScale = new Vector3(m_InstructRootAnimScale.x, m_InstructRootAnimScale.y, 1);

            // Placing the roots at the hide pose first makes the animation start there, even if
            // they were left in the show pose.
            signinRootRT.gameObject.SetActive(true);
            signinRootRT.localPosition = signinRootHidePos;
            signinRootRT.localScale = signinRootHideScale;
            signupRootRT.localPosition = signupRootHidePos;
            signupRootRT.localScale = signupRootHideScale;
            trialRootRT.localPosition = trialRootHidePos;
            trialRootRT.localScale = trialRootHideScale;
            instructRootRT.localPosition = instructRootHidePos;
            instructRootRT.localScale = instructRootHideScale;


            // Worked example with m_FadeTime 0.6: after 0.15 s the ratio is 0.25, so each root
            // sits at Lerp(hide, show, curve(0.25)). With a linear 0-to-1 curve that is a quarter
            // of the way to the show pose.
            while (Time.time - starttime < m_FadeTime)
            {
                ratio = (Time.time - starttime) / m_FadeTime;
                curvevalue = m_FadeCurve.Evaluate(ratio);


                // Vector3.Lerp clamps its factor to [0,1], so curve values outside that range stop
                // at the hide or show pose instead of overshooting.
                signinRootRT.localPosition = Vector3.Lerp(signinRootHidePos, signinRootShowPos, curvevalue);
                signinRootRT.localScale = Vector3.Lerp(signinRootHideScale, signinRootShowScale, curvevalue);
                signupRootRT.localPosition = Vector3.Lerp(signupRootHidePos, signupRootShowPos, curvevalue);
                signupRootRT.localScale = Vector3.Lerp(signupRootHideScale, signupRootShowScale, curvevalue);
                trialRootRT.localPosition = Vector3.Lerp(trialRootHidePos, trialRootShowPos, curvevalue);
                trialRootRT.localScale = Vector3.Lerp(trialRootHideScale, trialRootShowScale, curvevalue);
                instructRootRT.localPosition = Vector3.Lerp(instructRootHidePos, instructRootShowPos, curvevalue);
                instructRootRT.localScale = Vector3.Lerp(instructRootHideScale, instructRootShowScale, curvevalue);

                yield return null;
            }

            // The last loop frame has a ratio below 1, so these assignments put the roots exactly
            // on the show pose.
            signinRootRT.localPosition = signinRootShowPos;
            signinRootRT.localScale = signinRootShowScale;
            signupRootRT.localPosition = signupRootShowPos;
            signupRootRT.localScale = signupRootShowScale;
            trialRootRT.localPosition = trialRootShowPos;
            trialRootRT.localScale = trialRootShowScale;
            instructRootRT.localPosition = instructRootShowPos;
            instructRootRT.localScale = instructRootShowScale;

            // Input comes back only after the roots are in place, and before afteraction runs, so
            // the callback sees an interactable page.
            m_CanvasGroup.alpha = 1.0f;
            m_CanvasGroup.interactable = true;
            if (afteraction != null)
            {
                afteraction();

            }
        }

        /// <summary>
        /// Reverse of FadeInCoroutine: the curve is read at 1 - ratio, so the roots retrace the
        /// entrance path back to the hide pose. After 0.15 s of a 0.6 s fade, the curve is read at
        /// 0.75, and a linear curve leaves the roots three quarters of the way toward the show
        /// pose.
        /// </summary>
        private IEnumerator FadeOutCoroutine(System.Action afteraction)
        {
            m_CanvasGroup.interactable = false;

            float starttime = Time.time;
            float ratio = 0.0f;
            float curvevalue = 0.0f;

            var signinRootRT = m_SignInButton.transform.parent.GetComponent<RectTransform>();
            var signupRootRT = m_SignUpButton.transform.parent.GetComponent<RectTransform>();
            var trialRootRT = m_TrialButton.transform.parent.GetComponent<RectTransform>();
            var instructRootRT = m_InstructButton.transform.parent.GetComponent<RectTransform>();

            Vector3 signinRootHidePos = new Vector3(m_SigninRootAnimPos.z, m_SigninRootAnimPos.w, 0);
            Vector3 signinRootShowPos = new Vector3(m_SigninRootAnimPos.x, m_SigninRootAnimPos.y, 0);
            Vector3 signinRootHideScale = new Vector3(m_SigninRootAnimScale.z, m_SigninRootAnimScale.w, 1);
            Vector3 signinRootShowScale = new Vector3(m_SigninRootAnimScale.x, m_SigninRootAnimScale.y, 1);

            Vector3 signupRootHidePos = new Vector3(m_SignupRootAnimPos.z, m_SignupRootAnimPos.w, 0);
            Vector3 signupRootShowPos = new Vector3(m_SignupRootAnimPos.x, m_SignupRootAnimPos.y, 0);
            Vector3 signupRootHideScale = new Vector3(m_SignupRootAnimScale.z, m_SignupRootAnimScale.w, 1);
            Vector3 signupRootShowScale = new Vector3(m_SignupRootAnimScale.x, m_SignupRootAnimScale.y, 1);

            Vector3 trialRootHidePos = new Vector3(m_TrialRootAnimPos.z, m_TrialRootAnimPos.w, 0);
            Vector3 trialRootShowPos = new Vector3(m_TrialRootAnimPos.x, m_TrialRootAnimPos.y, 0);
            Vector3 trialRootHideScale = new Vector3(m_TrialRootAnimScale.z, m_TrialRootAnimScale.w, 1);
            Vector3 trialRootShowScale = new Vector3(m_TrialRootAnimScale.x, m_TrialRootAnimScale.y, 1);

            Vector3 instructRootHidePos = new Vector3(m_InstructRootAnimPos.z, m_InstructRootAnimPos.w, 0);
            Vector3 instructRootShowPos = new Vector3(m_InstructRootAnimPos.x, m_InstructRootAnimPos.y, 0);
            Vector3 instructRootHideScale = new Vector3(m_InstructRootAnimScale.z, m_InstructRootAnimScale.w, 1);
            Vector3 instructRootShowScale = new Vector3(m_InstructRootAnimScale.x, m_InstructRootAnimScale.y, 1);

            while (Time.time - starttime < m_FadeTime)
            {
                ratio = (Time.time - starttime) / m_FadeTime;
                curvevalue = m_FadeCurve.Evaluate(1.0f - ratio);

                signinRootRT.localPosition = Vector3.Lerp(signinRootHidePos, signinRootShowPos, curvevalue);
                signinRootRT.localScale = Vector3.Lerp(signinRootHideScale, signinRootShowScale, curvevalue);
                signupRootRT.localPosition = Vector3.Lerp(signupRootHidePos, signupRootShowPos, curvevalue);
                signupRootRT.localScale = Vector3.Lerp(signupRootHideScale, signupRootShowScale, curvevalue);
                trialRootRT.localPosition = Vector3.Lerp(trialRootHidePos, trialRootShowPos, curvevalue);
                trialRootRT.localScale = Vector3.Lerp(trialRootHideScale, trialRootShowScale, curvevalue);
                instructRootRT.localPosition = Vector3.Lerp(instructRootHidePos, instructRootShowPos, curvevalue);
                instructRootRT.localScale = Vector3.Lerp(instructRootHideScale, instructRootShowScale, curvevalue);

                yield return null;
            }
            // The last loop frame stops short of the hide pose, so the roots are snapped onto it
            // here.
            signinRootRT.localPosition = signinRootHidePos;
            signinRootRT.localScale = signinRootHideScale;
            signinRootRT.gameObject.SetActive(false);
            signupRootRT.localPosition = signupRootHidePos;
            signupRootRT.localScale = signupRootHideScale;
            trialRootRT.localPosition = trialRootHidePos;
            trialRootRT.localScale = trialRootHideScale;
            instructRootRT.localPosition = instructRootHidePos;
            instructRootRT.localScale = instructRootHideScale;

            // Alpha is reset to 1 for the next showing. The page disappears through SetActive
            // below, not through alpha.
            m_CanvasGroup.alpha = 1f;

            // afteraction runs while the object is still active, so a callback such as
            // TransitScene runs before the page is switched off.
            if (afteraction != null)
            {
                afteraction();

            }
            // Deactivation comes last. Unity stops coroutines on an inactive object, but this one
            // has no steps left.
            gameObject.SetActive(false);
        }

		//fade alpha value 0-1
        private IEnumerator FadeInCoroutineAlpha(System.Action afteraction)
        {
            // Fades the whole page by alpha only, from 0 up along the curve, forcing 1 at the end
            // and leaving the roots untouched.
            m_CanvasGroup.interactable = false;

            m_CanvasGroup.alpha = 0;
            float starttime = Time.time;
            float ratio = 0.0f;
            float curvevalue = 0.0f;
            while (Time.time - starttime < m_FadeTime)
            {
                ratio = (Time.time - starttime) / m_FadeTime;
                curvevalue = m_FadeCurve.Evaluate(ratio);

                m_CanvasGroup.alpha = curvevalue;

                yield return null;
            }

            m_CanvasGroup.alpha = 1.0f;
            m_CanvasGroup.interactable = true;
            if (afteraction != null)
            {
                afteraction();

            }
        }

        /// <summary>
        /// Fades the whole page as 1 minus the curve, forces alpha to 0, runs afteraction, then
        /// deactivates the object. Unlike FadeOutCoroutine, this leaves alpha at 0, so a later
        /// StartFadeIn relies on FadeInCoroutine resetting it.
        /// </summary>
        private IEnumerator FadeOutCoroutineAlpha(System.Action afteraction)
        {
            m_CanvasGroup.interactable = false;

            float starttime = Time.time;
            float ratio = 0.0f;
            float curvevalue = 0.0f;
            while (Time.time - starttime < m_FadeTime)
            {
                ratio = (Time.time - starttime) / m_FadeTime;
                curvevalue = m_FadeCurve.Evaluate(ratio);

                m_CanvasGroup.alpha = 1.0f - curvevalue;

                yield return null;
            }

            m_CanvasGroup.alpha = 0.0f;

            if (afteraction != null)
            {
                afteraction();

            }
            gameObject.SetActive(false);
        }
    }
}
