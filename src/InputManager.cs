/*
 * Routes the AR screen's input. It wires the UI buttons to ARObjManager, to scene transitions, or
 * to the screenshot and share flow. Each frame it hands touches to ARObjManager or to
 * DescSceneDispatcher, depending on m_CurrentState. When ARObjManager reports a tap of kind 1 or
 * 3, a description scene opens; the dispatcher callbacks then freeze input during transitions,
 * hide the AR objects and disable the AR button groups, and the close callbacks undo this. Taking
 * a photo hides the AR canvas, ScreenshotManager's static events feed the image and path to
 * ShareMomentsManager, and the share panel's close callback restores the canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using Vuforia;



public class InputManager : MonoBehaviour
{
    public GameObject m_ARObjManagerObj;
    public Button m_ReturnButton;
    public Button m_AITalkButton;
    public Button m_ShowInfoButton;
    public Button m_ReplayVoiceButton;
    public Button m_ChangeLocaleButton;
    public Button m_TakePhotoButton;
    public Button m_ChangeCamButton;
    public Button m_ResetCamFocusModeLBtutton;
    public Button m_ResetCamFocusModeRBtutton;
    public Button m_HideButton;
    public ShareMomentsManager m_ShareMomentsManager;

    public CanvasGroup m_arCanvasGroup;


    private ARObjManager m_ARObjManager;

    public CanvasGroup[] m_ARButtonGroups;

    public GameObject m_UICanvas;
    private DescSceneDispatcher m_DescSceneDispatcher;

    private bool m_bFreeze;
    private CanvasGroup m_UICanvasGroup;


    public bool m_UseTouch;

    /// <summary>
    /// Any nonzero value sends touches to DescSceneDispatcher and pauses ProcessModify.
    /// BeginDescScreen stores the click kind itself, so 3 can also appear here.
    /// </summary>
    private int m_CurrentState;  //0:default  1:object desc   2:AR desc


    void Awake()
    {
        m_CurrentState = 0;

        m_ARObjManager = m_ARObjManagerObj.GetComponent<ARObjManager>();

        m_ReturnButton.onClick.AddListener(onReturnButtonClick);
        m_AITalkButton.onClick.AddListener(onAITalkButtonClick);
        m_ShowInfoButton.onClick.AddListener(onShowInfoPanelButtonClick);
        m_ReplayVoiceButton.onClick.AddListener(onReplaySoundButtonClick);
        m_ChangeLocaleButton.onClick.AddListener(onChangeLocaleButtonClick);
        m_TakePhotoButton.onClick.AddListener(onTakePhotoButtonClick);
        m_ChangeCamButton.onClick.AddListener(onChangeCamera);
        m_HideButton.onClick.AddListener(onHideButtonClick);
        // Both focus buttons reset the camera focus mode in the same way.
        m_ResetCamFocusModeLBtutton.onClick.AddListener(onResetCamFocusMode);
        m_ResetCamFocusModeRBtutton.onClick.AddListener(onResetCamFocusMode);
        m_DescSceneDispatcher = m_UICanvas.GetComponent<DescSceneDispatcher>();
        // Registers the pair of callbacks that re-enables the AR buttons, unfreezes input and
        // returns m_CurrentState to 0.
        m_DescSceneDispatcher.SetCloseAction(BeginQuitObjDesc, EndQuitObjDesc);

        m_UICanvasGroup = m_UICanvas.GetComponent<CanvasGroup>();

        // These are static events, so OnDestroy must remove the same handlers; otherwise they keep
        // calling into this component after it is destroyed.
        ScreenshotManager.OnScreenshotTaken += ScreenshotTaken;
        ScreenshotManager.OnScreenshotSaved += ScreenshotSaved;
        ScreenshotManager.OnImageSaved += ImageSaved;


        m_ShareMomentsManager.Init(onStartShareAction, onSharePanelCloseAction, onShareFinishCallBack);
        // The coroutine is started on ARObjManager, so its lifetime is tied to that component
        // rather than to this one.
        m_ARObjManager.StartCoroutine(m_ARObjManager.RestartCamera());
    }

    /// <summary>
    /// Raised when the object gets destroyed.
    /// </summary>
    void OnDestroy()
    {
        ScreenshotManager.OnScreenshotTaken -= ScreenshotTaken;
        ScreenshotManager.OnScreenshotSaved -= ScreenshotSaved;
        ScreenshotManager.OnImageSaved -= ImageSaved;
    }

    /// <summary>
    /// Triggered by ScreenshotManager.OnScreenshotTaken
    /// to hand the screenshot image to the share panel
    /// </summary>
    void ScreenshotTaken(Texture2D image)
    { 
        Debug.Log("\nScreenshot has been taken and is now saving..." + image.width + ":" + image.height);
        // Passes the captured texture with no path; the saved path arrives separately through
        // ScreenshotSaved.
        m_ShareMomentsManager.SetMode(ShareMomentsManager.eScreenShareMode.SETTING_IMG, image, null);
    }

    void onResetCamFocusMode()
    {
        m_ARObjManager.ReSetCamFocusMode();
    }

    /// <summary>
    /// Triggered after ScreenshotManager has finished saving my jpg image
    /// </summary>
    /// <param name="path">The path on the device where the image was saved.</param>
    void ScreenshotSaved(string path)
    {
        Debug.Log("\nScreenshot finished saving to " + path);
        // A path equal to "DCIM" only shows a stored notice. Any other path switches the share
        // panel to SHARING with that file.
        if (path == "DCIM")
        {
            m_ARObjManager.SetNotifyMsg("照片存储完毕！");
        }
        else
        {
            m_ShareMomentsManager.SetMode(ShareMomentsManager.eScreenShareMode.SHARING, null, path);   
        }
    }

    /// <summary>
    /// Triggered after ScreenshotManager has finished saving my PNG image
    /// </summary>
    /// <param name="path">The path on the device where the image was saved.</param>
    void ImageSaved(string path)
    {
        Debug.Log("\nImage finished saving to " + path);
        // Every image save shows the same notice; the path is only logged.
        m_ARObjManager.SetNotifyMsg("扫描卡片存储完毕！");
    }

    void Start()
    {
        m_CurrentState = 0;
        Toolbox.Instance.m_bUseTouch = m_UseTouch;
        m_ARObjManager.m_bEnableAtStart = true;
        // When GetShowHelpState returns 1, description mode 2 opens at once and ARObjManager is
        // told not to enable itself at start. If PrepareDescSceneMode refuses, the state stays 0
        // and m_bEnableAtStart stays true.
        if (Toolbox.Instance.GetShowHelpState() == 1)
        {
            if (m_DescSceneDispatcher.PrepareDescSceneMode(2, 0))
            {
                m_CurrentState = 2;
                m_ARObjManager.m_bEnableAtStart = false;

                m_DescSceneDispatcher.StartDescSceneInstant(BeginClickARObj, EndClickARObj);
            }
        }
    }

    void onChangeCamera()
    {
        m_ARObjManager.ChangeCamera();
        Toolbox.Instance.ARUICommand = 2;
    }

    void onShowInfoPanelButtonClick()
    {
        Toolbox.Instance.ARUICommand = 2;
        if (m_ARObjManager.IsInfoPanelOpened() == false)
            m_ARObjManager.OpenInfoPanel();
        else
            m_ARObjManager.CloseInfoPanel();
    }

    void onReturnButtonClick()
    {
        m_ARObjManager.HideAllObjs();
        // Deactivates the Vuforia behaviour's object before leaving. Users above level 0 take the
        // trial transition instead of the normal one.
        VuforiaBehaviour.Instance.gameObject.SetActive(false);
        if (Toolbox.Instance.m_UserLevel > 0)
        {
            Toolbox.RegisterComponent<SceneTransitScript>().TransitToScene_trial(0, (int)NewSceneMode.KEEP, 0, 0);
        }
        else
        {
            Toolbox.RegisterComponent<SceneTransitScript>().TransitToScene(0, (int)NewSceneMode.KEEP, 0, 0);
        }
        
        Toolbox.Instance.SetARUICommandEnable(false, false);
    }

    void onAITalkButtonClick()
    {
        m_ARObjManager.HideAllObjs();
        VuforiaBehaviour.Instance.gameObject.SetActive(false);
        Toolbox.RegisterComponent<SceneTransitScript>().StartTransitToSceneAI(2, 1, 3, 1, null);
    }

    void onChangeLocaleButtonClick()
    {
        Toolbox.Instance.ARUICommand = 2;
        if (m_ARObjManager.IsLocalePanelOpened() == false)
            m_ARObjManager.OpenLocalePanel();
        else
            m_ARObjManager.CloseLocalePanel();
    }

    void onReplaySoundButtonClick()
    {
        m_ARObjManager.ReplayAnim();
        m_ARObjManager.ReplayCommVoice();
        Toolbox.Instance.ARUICommand = 2;
    }

    void onTakePhotoButtonClick()
    {
        m_ARObjManager.SetNotifyMsg(string.Empty);
        ScreenshotManager.SaveScreenshot("Screenshot", "Shot", "jpg", new Rect());

        // The AR canvas becomes invisible and stops taking input until onSharePanelCloseAction
        // restores all three values.
        m_arCanvasGroup.alpha = 0;
        m_arCanvasGroup.interactable = false;
        m_arCanvasGroup.blocksRaycasts = false;
        m_ShareMomentsManager.SetMode(ShareMomentsManager.eScreenShareMode.EDITING, null, null);
        Toolbox.Instance.ARUICommand = 1; 
    }

    /// <summary>
    /// Takes the same steps as the photo button but leaves the notice text and ARUICommand
    /// unchanged.
    /// </summary>
    void onTakePhotoAction()
    {
        ScreenshotManager.SaveScreenshot("Screenshot", "Shot", "jpg", new Rect());

        m_arCanvasGroup.alpha = 0;
        m_arCanvasGroup.interactable = false;
        m_arCanvasGroup.blocksRaycasts = false;
        m_ShareMomentsManager.SetMode(ShareMomentsManager.eScreenShareMode.EDITING, null, null);
    }

    void onStartShareAction()
    {
        m_ARObjManager.HideAllObjs();
        m_ARObjManager.CloseAllPanelsInstant();
    }

    void onSharePanelCloseAction()
    {
        m_arCanvasGroup.interactable = true;
        m_arCanvasGroup.blocksRaycasts = true;
        m_arCanvasGroup.alpha = 1;
        // Undoes both the photo button's canvas hiding and onStartShareAction's hiding of the
        // objects.
        m_ARObjManager.ReactiveAllObjs();
        Toolbox.Instance.ARUICommand = 0; 
    }

    void onShareFinishCallBack(int type, bool bSuccess)
    {
        string content = string.Empty;
        // Only SINA results produce a notice, on success or on failure; other share types are
        // ignored.
        if (type == (int)UserShareUtils.SHARE_MEDIA.SINA)
        {
            if (bSuccess)
            {
                content = "微博分享成功！";
            }
            else
            {
                content = "微博分享失败！";
            }
            m_ARObjManager.SetNotifyMsg(content);
        }
    }

    void onHideButtonClick()
    {
        Toolbox.Instance.ARUICommand = 3;
    }

    void ButtonTest()
    {
    }

    void BeginDescScreen(int mode, int ClickID)
    {
        // If the dispatcher declines the mode, nothing changes and touches keep going to
        // ARObjManager.
        if (m_DescSceneDispatcher.PrepareDescSceneMode(mode, ClickID))
        {
            m_CurrentState = mode;
            m_DescSceneDispatcher.StartDescScene(BeginClickARObj, EndClickARObj);
        }
    }

    void CloseDescScreen()
    {
        m_DescSceneDispatcher.CloseDescScene();
    }

    /// <summary>
    /// Freezing stops Update from routing touches and stops the UI canvas from receiving raycasts;
    /// UnFreezeInput restores both together.
    /// </summary>
    void FreezeInput()
    {
        m_bFreeze = true;
        m_UICanvasGroup.blocksRaycasts = false;
    }

    void UnFreezeInput()
    {
        m_bFreeze = false;
        m_UICanvasGroup.blocksRaycasts = true;
    }

    void BeginClickARObj()
    {
        FreezeInput();
    }

    void EndClickARObj()
    {
        UnFreezeInput();

        // As the end callback of StartDescScene, this removes the AR objects and panels and leaves
        // the AR buttons non-interactive until BeginQuitObjDesc.
        m_ARObjManager.HideAllObjs();
        m_ARObjManager.CloseAllPanelsInstant();

        for (int i = 0; i < m_ARButtonGroups.Length; ++i)
        {
            m_ARButtonGroups[i].interactable = false;
        }
    }

    void EndClickARObj2()
    {
        UnFreezeInput();
    }


    void BeginQuitObjDesc()
    {
        FreezeInput();

        for (int i = 0; i < m_ARButtonGroups.Length; ++i)
        {
            m_ARButtonGroups[i].interactable = true;
        }
    }

    void EndQuitObjDesc()
    {
        UnFreezeInput();
        m_ARObjManager.ReactiveAllObjs();
        // Returning to state 0 makes Update hand touches to ARObjManager again and lets LateUpdate
        // resume ProcessModify.
        m_CurrentState = 0;
    }

    void Update()
    {
        // Escape is checked before the freeze test, so it quits even while input is frozen.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }

        if (m_bFreeze)
            return;

        Touch[] touches = null;
        // Without touch mode, touches stays null and is passed as null to whichever consumer runs.
        if (m_UseTouch)
            touches = Input.touches;

        int click = -1;
        int ClickID = -1;
        
        if (m_CurrentState == 0)
        {
            // ProcessTouches returns a click kind and the tapped ID. Only kinds 1 and 3 open a
            // description scene, and the kind itself becomes the mode.
            click = m_ARObjManager.ProcessTouches(touches, out ClickID);
            if (click == 1 || click == 3)
            {
                BeginDescScreen(click, ClickID);
                return;
            }
        }
        else
        {
            m_DescSceneDispatcher.ProcessTouchs(touches);
        }
    }

    void LateUpdate()
    {
        if (m_CurrentState == 0)
        {
            // Object modification runs after all Update calls, and only while no description scene
            // is active.
            m_ARObjManager.ProcessModify();
        }
    }

}
