/*
 * Slides a locale picker between m_HidePos and m_ShowPos along m_MovingCurve and auto-closes it
 * through ARObjManager after five seconds fully shown. Picking a locale stores it in Toolbox,
 * swaps the button sprites and notifies ARObjManager. An instant open or close requested mid-slide
 * is deferred: the running coroutine stops, snaps to its own end and then runs the queued _Core
 * method. While the panel is shown or sliding, touches inside a screen rect can be added to
 * exceptPoint.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class LocaleClass
{
    public int m_LocaleID;
    public string m_DisplayStr;
    public string m_Desc;

    public LocaleClass(int ID, string Desc, string DispStr)
    {
        m_LocaleID = ID;
        m_Desc = Desc;
        m_DisplayStr = DispStr;
    }
}



public class LocalePanelScript : MutexPanelBase 
{
    /// <summary>
    /// Countdown in seconds; it runs only while the panel is shown and not moving, and is reset to
    /// 5 on every locale change, on each auto-close and while the panel is hidden.
    /// </summary>
    private float m_panelExistTime = 5.0f;

    public int m_MutexGroup;

    public AnimationCurve m_MovingCurve;
    public Vector2 m_ShowPos;
    public Vector2 m_HidePos;

    private Rect m_ShowRect = new Rect(0, 0, 0, 0);

    public float m_FadeTime;

    public ARObjManager m_ARManager;

    public Sprite[] m_LocaleBtnSprite;
    public Sprite[] m_LocaleCNSprite;
    public Sprite[] m_LocaleHskSprite;
    public Sprite[] m_LocaleKekzSprite;
    public Sprite[] m_LocaleWwezSprite;

    public Button m_LocaleBtn;

    /// <summary>
    /// Holds the child transforms named Btn_0, Btn_1 and so on, one for each entry of
    /// m_LocaleBtnSprite.
    /// </summary>
    private Transform[] m_LocaleBtnTrans;


    private float m_StartTime;
    private bool m_bShow;

    private bool m_bInTransit;
    private RectTransform m_RectTransform;

    /// <summary>
    /// Holds the deferred instant open or close that a slide coroutine runs after it stops. It is
    /// always set together with m_bCancelCoroutine, which only the _Core methods clear.
    /// </summary>
    private System.Action m_AfterAction;
    private bool m_bCancelCoroutine;


    void Awake()
    {
        if (m_RectTransform == null)
        {
            m_RectTransform = GetComponent<RectTransform>();
        }

        // For example, four entries in m_LocaleBtnSprite look up children Btn_0 to Btn_3. Each
        // child must exist, because SetLocaleBtnSprite uses them right away.
        m_LocaleBtnTrans = new Transform[m_LocaleBtnSprite.Length];
        for (int iLocalID = 0; iLocalID < m_LocaleBtnTrans.Length; ++iLocalID)
        {
            m_LocaleBtnTrans[iLocalID] = this.transform.FindChild("Btn_" + iLocalID.ToString());
        }

        SetLocaleBtnSprite();  
        CaculateShowRect();
    }

    public void ChangeLocale(int newLocale)
    {
        // The countdown restarts even when the current locale is picked again.
        m_panelExistTime = 5.0f;

        if (Toolbox.Instance.GetLocale() != newLocale)
        {
            Toolbox.Instance.SetLocale(newLocale);
        }
        else
        {
            return;
        }

        Debug.Log("Change Locale:" + Toolbox.Instance.GetLocale().ToString());
        if (m_ARManager != null)
        {
            SetLocaleBtnSprite();
            m_ARManager.OnLocaleChange();
        }
    }

    void Start() 
    {
        ClosePanelInstant_Core();
    }

    void Update()
    {
        // The zero test comes before the decrement, so the close request happens on the frame
        // after the countdown runs out.
        if (m_panelExistTime <= 0.0f && m_ARManager != null)
        {
            m_ARManager.CloseLocalePanel();
            m_panelExistTime = 5.0f;
        }
        if (m_bShow && !m_bInTransit)
        {
            m_panelExistTime -= Time.deltaTime;
        }
        else if (!m_bShow)
        {
            // A hidden panel keeps a full countdown for its next showing.
            m_panelExistTime = 5.0f;
        }
    }

    void SetLocaleBtnSprite()
    {
        int localeValue = Toolbox.Instance.GetLocale();
        Sprite[] sprites = null;
        // Locales 0, 1 and 2 each pick their own sprite set; every other value falls through to
        // m_LocaleWwezSprite.
        if (localeValue == 0)
        {
            sprites = m_LocaleCNSprite;
        }
        else if (localeValue == 1)
        {
            sprites = m_LocaleHskSprite;
        }
        else if (localeValue == 2)
        {
            sprites = m_LocaleKekzSprite;
        }
        else
        {
            sprites = m_LocaleWwezSprite;
        }
        // A mismatch is only logged. The loop still indexes sprites up to the number of buttons,
        // so sprites needs at least that many entries.
        if (sprites.Length != m_LocaleBtnTrans.Length)
        {
            Debug.LogError("Locale length not equal to locale trans length!");
        }
        for (int i_locale = 0; i_locale < m_LocaleBtnTrans.Length; ++i_locale)
        {
            m_LocaleBtnTrans[i_locale].GetComponent<UnityEngine.UI.Image>().sprite = sprites[i_locale];
        }

        // The main button indexes m_LocaleBtnSprite directly by locale, so the locale must be
        // below that array's length.
        m_LocaleBtn.GetComponent<UnityEngine.UI.Image>().sprite = m_LocaleBtnSprite[localeValue];
    }

    public override int GetMutexGroup()
    {
        return m_MutexGroup;
    }

    private void OpenPanelInstant_Core()
    {
        m_RectTransform.localPosition = new Vector3(m_ShowPos.x, m_ShowPos.y, 0);

        m_bInTransit = false;
        m_bShow = true;
        m_bCancelCoroutine = false;
    }

    /// <summary>
    /// During a slide, the request is queued instead of applied. It takes effect only when the
    /// coroutine next checks the cancel flag.
    /// </summary>
    public override void OpenPanelInstant()
    {
        if (m_bInTransit)
        {
            m_bCancelCoroutine = true;
            m_AfterAction = OpenPanelInstant_Core;
            return;
        }

        if (m_bShow == false)
            OpenPanelInstant_Core();
    }

    public override bool OpenPanel()
    {
        if (m_RectTransform == null)
        {
            m_RectTransform = GetComponent<RectTransform>();
        }

        // Returns false only while the panel is hidden and still sliding out. A shown panel,
        // including one sliding in, reports true and starts nothing.
        if (m_bShow == false)
        {
            if (m_bInTransit)
                return false;

            StartCoroutine(FadeinCoroutine());
        }
        return true;
    }

    private void ClosePanelInstant_Core()
    {
        if (m_RectTransform == null)
        {
            m_RectTransform = GetComponent<RectTransform>();
        }

        m_RectTransform.localPosition = new Vector3(m_HidePos.x, m_HidePos.y, 0);

        m_bInTransit = false;
        // A shown panel gives back the holder its fade-in took, as the fade-out does.
        if (m_bShow)
            Toolbox.Instance.ARUICommand = 0;
        m_bShow = false;
        m_bCancelCoroutine = false;
    }

    public override void ClosePanelInstant()
    {
        if (m_bInTransit)
        {
            m_bCancelCoroutine = true;
            m_AfterAction = ClosePanelInstant_Core;
            return;
        }

        if(m_bShow == true)
            ClosePanelInstant_Core();
    }

    public override bool ClosePanel()
    {
        if (m_RectTransform == null)
        {
            m_RectTransform = GetComponent<RectTransform>();
        }

        // Mirrors OpenPanel: it fails only while the panel is shown and still sliding in.
        if (m_bShow == true)
        {
            if (m_bInTransit)
                return false;

            StartCoroutine(FadeoutCoroutine());
        }

        return true;
    }


    private float ComputeValue(float start, float end, float ratio)
    {
        float diff = end - start;
        return start + ratio * diff;
    }

    private IEnumerator FadeinCoroutine()
    {
        // Sets ARUICommand to 1 for the panel; the fade-out or an instant close from the shown
        // state sets it back to 0.
        Toolbox.Instance.ARUICommand = 1;
        m_bShow = true;
        m_bInTransit = true;

        m_StartTime = Time.time;
        float ratio = 0;
        float curvevalue = 0;

        // With m_FadeTime 0.5, at 0.25 s the ratio is 0.5, so the panel sits at m_MovingCurve(0.5)
        // of the way from hide to show. A zero m_FadeTime skips the loop and snaps to the end.
        while (Time.time < m_StartTime + m_FadeTime)
        {
            if (m_bCancelCoroutine)
                break;

            ratio = (Time.time - m_StartTime) / m_FadeTime;
            curvevalue = m_MovingCurve.Evaluate(ratio);
            m_RectTransform.localPosition = new Vector3(
                ComputeValue(m_HidePos.x, m_ShowPos.x, curvevalue),
                ComputeValue(m_HidePos.y, m_ShowPos.y, curvevalue), 0
            );

            yield return 0;
        }

        ratio = 1.0f;

        m_RectTransform.localPosition = new Vector3(m_ShowPos.x, m_ShowPos.y, 0);

        m_bInTransit = false;

        if (m_AfterAction != null)
        {
            // For example, ClosePanelInstant during a fade-in snaps the panel to show;
            // ClosePanelInstant_Core then moves it to hide and clears ARUICommand and the cancel
            // flag.
            m_AfterAction();
            m_AfterAction = null;
        }

    }

    private IEnumerator FadeoutCoroutine()
    {
        m_bShow = false;
        m_bInTransit = true;

        m_StartTime = Time.time;
        float ratio = 0;
        float curvevalue = 0;

        while (Time.time < m_StartTime + m_FadeTime)
        {
            if (m_bCancelCoroutine)
                break;

            ratio = (Time.time - m_StartTime) / m_FadeTime;
            // The curve plays backwards: at 0.1 s of a 0.5 s fade the ratio is 0.2, so the curve
            // is sampled at 0.8.
            ratio = 1.0f - ratio;
            curvevalue = m_MovingCurve.Evaluate(ratio);
            m_RectTransform.localPosition = new Vector3(
                ComputeValue(m_HidePos.x, m_ShowPos.x, curvevalue),
                ComputeValue(m_HidePos.y, m_ShowPos.y, curvevalue), 0
            );
            yield return 0;
        }

        ratio = 1.0f;

        m_RectTransform.localPosition = new Vector3(m_HidePos.x, m_HidePos.y, 0);

        m_bInTransit = false;

        if (m_AfterAction != null)
        {
            m_AfterAction();
            m_AfterAction = null;
        }

        // Runs after m_AfterAction, so it is the last ARUICommand write of the fade-out.
        Toolbox.Instance.ARUICommand = 0;
    }


    void CaculateShowRect()
    {
        // Sizes are given for a 720-pixel-high screen and scaled by Screen.height/720. At 1280x720
        // the rect is x 901.5, y 175, 245 by 287. At 1920x1080 it is x 1352.25, y 262.5, 367.5 by
        // 430.5.
        m_ShowRect.x = Screen.width - 378.5f * (Screen.height / 720.0f);

        m_ShowRect.y = Screen.height * 0.5f - 185.0f * (Screen.height / 720.0f);

        m_ShowRect.width = 245.0f * (Screen.height / 720.0f);

        m_ShowRect.height = 287.0f * (Screen.height / 720.0f);
    }


    private int PostProcessEvents(ref Dictionary<int, MyTouchEvent> pointEvents, ref Dictionary<int, MyTouchEvent.POINTER_EVENT_TYPE> exceptPoint)
    {
        // Returns 1 when touches are interrupted, before any point is checked, and 0 otherwise.
        if (m_InterruptTouch)
        {
            return 1;
        }


        if (m_BlockTouch)
        {
            foreach (KeyValuePair<int, MyTouchEvent> kvp in pointEvents)
            {
                if (m_ShowRect.Contains(kvp.Value.Position))
                {
                    // The key test avoids Dictionary.Add throwing on a point that is already
                    // marked.
                    if (!exceptPoint.ContainsKey(kvp.Key))
                    {
                        exceptPoint.Add(kvp.Key, kvp.Value.PointerEvent);
                    }
                }
            }
        }

        return 0;
    }

    public override int ProcessTouchEvent(ref Dictionary<int, MyTouchEvent> pointEvents, ref Dictionary<int, MyTouchEvent.POINTER_EVENT_TYPE> exceptPoint)
    {
        if (m_bShow || m_bInTransit)
        {
            return PostProcessEvents(ref pointEvents, ref exceptPoint);
        }
        else
        {
            return 0;
        }
    }
}
