/*
 * Drives a single waiting overlay built from a prefab that Awake loads from Resources.
 * ShowWaitingPanel creates the instance, fades it in and moves m_PanelStat from -1 to 0.
 * SetPanelIntent is accepted only while the state is 0: it sets the final text and the end action,
 * and then either enables tapping (1) or schedules a timed fade-out (2). Closing comes back
 * through the close event registered here, which destroys the instance one frame later, runs the
 * stored end action once and returns the state to -1 so a new panel can be shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 等待面板脚本
/// </summary>
public class WaitingPanelScript : MonoBehaviour {
    /// <summary>
    /// 等待面板物体的预制体
    /// </summary>
    private GameObject m_PrefabObj;
    /// <summary>
    /// 等待面板物体的实例
    /// </summary>
    private GameObject m_PanelObjInstance;
    /// <summary>
    /// 等待面板脚本
    /// </summary>
    private WaitingPanelClass m_WaitingPanel;
    /// <summary>
    /// 当倒数计时完毕以后需要执行的操作
    /// </summary>
    private UnityAction m_EndAction;
    /// <summary>
    /// 面板将要显示的状态
    /// </summary>
    private int m_PanelStat = -1;
    /// <summary>
    /// 面板开始显示的时间
    /// </summary>
    private float m_StartTime;
    /// <summary>
    /// 面板渐变的时间
    /// </summary>
    private float m_FadeTime = 0.4f;

    // Use this for initialization
    private void Awake() {
        m_PrefabObj = Resources.Load<GameObject>("WaitingPanelPrefab");
    }
    // Use this for initialization
    private void Start () {
		
	}
    // Update is called once per frame
    private void Update () {
		
	}

    /// <summary>
    /// 显示等待面板
    /// </summary>
    /// <param name="panelStr"> 等待面板上的文字描述 </param>
    public void ShowWaitingPanel(string panelStr) {
        // State -1 means no panel exists. While one is shown, repeated calls are ignored, so only
        // one instance exists at a time.
        if (m_PanelStat == -1) {
            m_PanelObjInstance = Instantiate(m_PrefabObj);
            m_WaitingPanel = m_PanelObjInstance.GetComponent<WaitingPanelClass>();
            // DelayRun is registered as the panel's close event and performs all teardown.
            m_WaitingPanel.SetCloseEvent(DelayRun);
            m_WaitingPanel.SetDisplayStr(panelStr);
            // The fade duration comes from the panel, so that the timed close below can wait out
            // any fade-in still running.
            m_FadeTime = m_WaitingPanel.m_AnimTime;
            StartCoroutine(m_WaitingPanel.FadeinCoroutine());
            m_StartTime = Time.time;
            m_PanelStat = 0;
        }
    }
    // The panel shows at once, as with ShowWaitingPanel(string): callers pass no delay (0).
    public void ShowWaitingPanel(string panelStr, float delay) {
        ShowWaitingPanel(panelStr);
    }
    /// <summary>
    /// 设置面板倒数计时完毕以后将要进行的操作
    /// </summary>
    /// <param name="panelStat"> 面板将要显示的状态 0则直接显示对应的文字，1则显示文字，并且允许用户点击面板继续操作，2则经过一段时间后直接渐变消失 </param>
    /// <param name="panelStr"> 面板将要显示的文字 </param>
    /// <param name="waitseconds"> 如果panelStat为2，则需要提供最短等待的时间 </param>
    /// <param name="endAction"> 倒数计时完毕后需要执行的操作 </param>
    public void SetPanelIntent(int panelStat, string panelStr, float waitseconds, UnityAction endAction) {
        // Negative states are treated as 0.
        panelStat = panelStat < 0 ? 0 : panelStat;
        // Acts only in the first shown state. Calls made before ShowWaitingPanel, or after an
        // intent of 1 or 2 has been set, are ignored. An intent of 0 only replaces the text and
        // the end action.
        if (m_PanelStat == 0) {
            m_WaitingPanel.SetDisplayStr(panelStr);
            m_EndAction = endAction;
            if (panelStat == 1) {
                m_WaitingPanel.SetEnableClick(true);
            } else if (panelStat == 2) {
                // The wait is at least 0.5 s and is extended by whatever remains of the fade-in.
                // With a fade of 0.4 s, an intent set 0.1 s after showing and waitseconds of 0.2,
                // the fade-out starts after 0.5 + 0.3 = 0.8 s.
                waitseconds = waitseconds < 0.5f ? 0.5f : waitseconds;
                float remainingTime = m_FadeTime - (Time.time - m_StartTime);
                if (remainingTime > 0) {
                    waitseconds += remainingTime;
                }
                StartCoroutine(LateCloseCoroutine(waitseconds));
            }
            m_PanelStat = panelStat;
        }
    }
    IEnumerator LateCloseCoroutine(float waitseconds) {
        yield return new WaitForSeconds(waitseconds);
        StartCoroutine(m_WaitingPanel.FadeoutCoroutine());
    }
    private void DelayRun() {
        StartCoroutine(DelayRunCoroutine());
    }
    IEnumerator DelayRunCoroutine() {
        // Teardown is deferred one frame, so the instance is not destroyed while its own close
        // event is still running.
        yield return null;
        // The null check turns a second close request into a no-op once the instance is gone.
        if (m_PanelObjInstance != null) {
            Destroy(m_PanelObjInstance);
            m_WaitingPanel = null;
            // The end action runs once and is then cleared. The state is reset only after it
            // returns, so a ShowWaitingPanel call made from inside the end action is ignored.
            if (m_EndAction != null) {
                m_EndAction();
                m_EndAction = null;
            }
            m_PanelObjInstance = null;
            m_PanelStat = -1;
        }
    }
}
