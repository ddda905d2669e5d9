/*
 * Fades a message panel in and out through its CanvasGroup alpha along a curve. The panel can be
 * set to close on a tap, and a stored end action runs after it fades out. Fade-in and fade-out
 * share one busy flag, so a fade requested while another runs is dropped.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using System.Collections;

public class WaitingPanelClass : MonoBehaviour {

    public AnimationCurve m_MovingCurve;
    public float m_AnimTime = 0.4f;

    public Text m_Text;
    public Button m_Button;

    private UnityAction m_EndAction;
    private bool m_bInTransiting;

    private bool m_bEnableClickClose;
	// Use this for initialization; Awake, so that it runs when the panel is made and cannot undo
	// a tap-to-close set in the same frame.
	void Awake () 
    {
        m_bEnableClickClose = false;
        m_Button.onClick.RemoveAllListeners();
        m_Button.onClick.AddListener(OnClick);
	}

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// A tap during a fade, or while tap-to-close is off, is ignored.
    /// </summary>
    void OnClick()
    {
        if(m_bEnableClickClose)
        {
            if (!m_bInTransiting)
            {
                StartCoroutine(FadeoutCoroutine());
            }
        }
    }

    public void SetEnableClick(bool bEnable)
    {
        m_bEnableClickClose = bEnable;
    }

    public void SetDisplayStr(string disptext)
    {
        m_Text.text = disptext;
    }

    public void SetCloseEvent(UnityAction endAction)
    {
        m_EndAction = endAction;
    }

    /// <summary>
    /// Turns tap-to-close off on start, so SetEnableClick(true) must come after this coroutine
    /// starts. It needs a CanvasGroup on the same object.
    /// </summary>
    public IEnumerator FadeinCoroutine()
    {
        if (m_bInTransiting)
            yield break;
        m_bEnableClickClose = false;
        m_bInTransiting = true;
        CanvasGroup canvasGroup = this.GetComponent<CanvasGroup>();

        float startTime = Time.time;
        float ratio = 0;
        float curvevalue = 0;
        canvasGroup.alpha = 0;
        while (Time.time < startTime + m_AnimTime)
        {
            ratio = (Time.time - startTime) / m_AnimTime;

            curvevalue = m_MovingCurve.Evaluate(ratio);
            canvasGroup.alpha = curvevalue;
            yield return 0;
        }
        ratio = 1.0f;
        // Ends fully opaque whatever the curve's last value.
        canvasGroup.alpha = ratio;
      
        m_bInTransiting = false;

    }

    /// <summary>
    /// Alpha follows 1 - curve and ends at 0, then the close action runs; the panel is not disabled
    /// or destroyed here.
    /// </summary>
    public IEnumerator FadeoutCoroutine()
    {
        if (m_bInTransiting)
            yield break;
        m_bInTransiting = true;
        CanvasGroup canvasGroup = this.GetComponent<CanvasGroup>();

        float startTime = Time.time;
        float ratio = 0;
        float curvevalue = 0;

        canvasGroup.alpha = 1.0f - curvevalue;
        while (Time.time < startTime + m_AnimTime)
        {
            ratio = (Time.time - startTime) / m_AnimTime;

            curvevalue = m_MovingCurve.Evaluate(ratio);
            canvasGroup.alpha = 1.0f - curvevalue;
            yield return 0;
        }
        ratio = 1.0f;
        canvasGroup.alpha = 0;

        m_bInTransiting = false;
        if (m_EndAction != null)
        {
            m_EndAction.Invoke();
        }

    }

}
