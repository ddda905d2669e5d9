/*
 * Shows one of five mutually exclusive indicators for a product entry, selected by an integer
 * state from -1 to 4: a download button, an update button, a done image, or a download or update
 * progress bar. Callers drive it with SetState, SetProgress and SetInteractive. The two buttons
 * move it into their progress state themselves and then report to a single callback registered
 * through RegistButtonClickAction.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ProductDisplayClass : MonoBehaviour {

    ////////////////////////////////////
    // 可配置更改值
    public Button m_DownloadButton;
    public Button m_UpdateButton;
    public Image m_OKImage;
    public ProductProgressClass m_DownloadProgress;
    public ProductProgressClass m_UpdateProgress;

    ///////////////////////
    // 内部变量
    UnityAction<int> m_ButtonClickAction;
    float m_progress = 0.0f;
    /// <summary>
    /// State codes: -1 shows nothing, 0 the download button, 1 the update button, 2 the done image,
    /// 3 download progress, 4 update progress; SetProgress and SetInteractive branch on this value.
    /// </summary>
    int m_state = -1;       // -1 for unset


    // Use this for initialization
    void Start () {
        m_state = -1;
        // Forced because m_state already equals -1, so an unforced call would return early and
        // leave every indicator as it was set up in the scene.
        ProcessStateChange(-1, true);

        m_DownloadButton.onClick.RemoveAllListeners();
        m_DownloadButton.onClick.AddListener(OnDownloadButtonClick);

        m_UpdateButton.onClick.RemoveAllListeners();
        m_UpdateButton.onClick.AddListener(OnUpdateButtonClick);
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void RegistButtonClickAction(UnityAction<int> clickAction)
    {
        m_ButtonClickAction = clickAction;
    }

    // 仅对于下载和更新有效
    public void SetProgress(float progress)
    {
        // Values outside 0..1 are dropped rather than clamped, so the bar keeps its previous
        // value; states other than 3 and 4 ignore the call as well.
        if ((progress < 0) || (progress > 1.0f) )
        {
            return;
        }
        if (m_state == 3)
        {
            m_progress = progress;
            m_DownloadProgress.SetProgress(m_progress);
        }
        else if (m_state == 4)
        {
            m_progress = progress;
            m_UpdateProgress.SetProgress(m_progress);
        }
    }

    // 设置交互使能，对于展开和完成是无效的
    public void SetInteractive(bool bInteractive)
    {
        // Only states 0 and 1 have a button to enable or disable; every other state leaves the
        // view unchanged.
        if (m_state == 0 )
        {
            m_DownloadButton.interactable = bInteractive;
        }
        else if (m_state == 1)
        {
            m_UpdateButton.interactable = bInteractive;
        }
        else if (m_state == 2)
        {
            // do nothing, just return
            return;
        }
    }

    public void SetState( int state, bool bForceChange = false )
    {
        // The accepted range is -1 to 4; anything else, e.g. 7, becomes an unforced switch to -1,
        // which does nothing if the state is already -1.
        if ( (state > -2)&&( state <5))
        {
            ProcessStateChange(state, bForceChange);
        }
        else
        {
            ProcessStateChange(-1);
        }
    }

    private void ProcessStateChange( int state, bool bForceChange = false )
    {
        // Repeating the current state does nothing unless forced, so a forced repeat of 3 or 4 is
        // what resets its bar to zero.
        if((state == m_state)&&( false == bForceChange))
        {
            return;
        }

        m_state = state;
        // Everything is hidden first, so after the switch exactly one indicator is visible, or
        // none for -1 and unknown values.
        m_DownloadButton.gameObject.SetActive(false);
        m_UpdateButton.gameObject.SetActive(false);
        m_OKImage.gameObject.SetActive(false);
        m_DownloadProgress.SetEnable(false);
        m_UpdateProgress.SetEnable(false);

        switch (m_state)
        {
            case -1:
                // -1 for unset, nothing changed, do nothing
                break;
            case 0:
                // download enable, 未下载 for lib, 下载 for category
                m_DownloadButton.gameObject.SetActive(true);
                break;
            case 1:
                // update enable, 更新
                m_UpdateButton.gameObject.SetActive(true);
                break;
            case 2:
                m_OKImage.gameObject.SetActive(true);
                break;
            case 3:
                // downloading
                m_DownloadProgress.SetEnable(true);
                m_DownloadProgress.SetProgress(0.0f);
                break;
            case 4:
                // updating
                m_UpdateProgress.SetEnable(true);
                m_UpdateProgress.SetProgress(0.0f);
                break;
            default:
                break;
        }
    }

    void OnDownloadButtonClick()
    {
        // Switches to the progress view before calling back, so the callback already sees state 3;
        // both click handlers pass 0 as the argument.
        ProcessStateChange(3, false);
        if(m_ButtonClickAction != null)
        {
            m_ButtonClickAction(0);
        }
    }

    void OnUpdateButtonClick()
    {
        ProcessStateChange(4, false);
        if (m_ButtonClickAction != null)
        {
            m_ButtonClickAction(0);
        }
    }

    void OnOKButtonClick()
    {

    }
}
