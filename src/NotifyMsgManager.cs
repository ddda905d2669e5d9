/*
 * Shows one message at full opacity for m_DisplayTime seconds, then fades it over m_FadeTime
 * seconds along m_FadeCurve by setting a CanvasGroup's alpha every frame. PutString restarts the
 * timer, and the start time of -100 keeps the message hidden until the first message arrives.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 用于提示的消息管理
/// </summary>
public class NotifyMsgManager : MonoBehaviour {

    //现实文字的Text组件
    public Text m_ChildText;
    //淡出动态曲线
    public AnimationCurve m_FadeCurve;

    //持续显示时间
    public float m_DisplayTime = 2.0F;
    //淡出时间
    public float m_FadeTime = 1.0F;

    //Canvas Group Component 用来控制Alpha通道
    private CanvasGroup m_CanvasGroup;
    
    //开始创建的时间
    private float m_StartTime = -100.0F;

    void Awake()
    {
        // A CanvasGroup on the same object is required, because Update writes its alpha.
        m_CanvasGroup = GetComponent<CanvasGroup>();
    }
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Example: with 2 s display and 1 s fade, at 2.5 s the curve input is 0.5 and the alpha is
        // 1 minus the curve's value there.
        float offsetTime = Time.time - m_StartTime ;
        if (offsetTime > (m_DisplayTime + m_FadeTime))
        {
            m_CanvasGroup.alpha = 0.0F;
        }
        else if (offsetTime <= m_DisplayTime)
        {
            m_CanvasGroup.alpha = 1.0F;
        }
        else
        {
            float ParamFromCurve = (offsetTime - m_DisplayTime) / m_FadeTime;
            // Guards the curve input against exceeding 1 at the boundary frame.
            ParamFromCurve = ParamFromCurve > 1.0F ? 1.0F : ParamFromCurve;
            m_CanvasGroup.alpha = 1.0F - m_FadeCurve.Evaluate(ParamFromCurve);
        }
	}

    /// <summary>
    /// 输入字符串，作为消息
    /// </summary>
    /// <param name="str"></param>
    public void PutString(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            // An empty message moves the start time far into the past, so the next Update hides it
            // at once.
            m_StartTime = -100.0F;
            m_ChildText.text = string.Empty;
            return;
        }
        m_ChildText.text = str;
        m_StartTime = Time.time;
    }
}
