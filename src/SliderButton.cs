/*
 * Turns a row of images into a stepped slider whose value, from 0 to 1, moves by one image per
 * increase or decrease press. Each change is pushed to the shared Toolbox as pan, tilt or distance
 * speed according to m_ID. A separate select button switches the slider between selected and
 * unselected: it swaps the button sprite and, when m_HideOnNotSeleted is set, shows or hides the
 * background with a curve-driven fade. Awake puts the slider in the unselected state before Start
 * wires up the three buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SliderButton : MonoBehaviour {
    /// <summary>
    /// Images fill from the first index upward, and their count sets the number of steps.
    /// </summary>
    public UnityEngine.UI.Image[] m_UIImages;
    public UnityEngine.UI.Button m_IncreaseBtn;
    public UnityEngine.UI.Button m_DecreaseBtn;
    public UnityEngine.UI.Button m_SelectedBtn;
    public AnimationCurve m_AnimCurve;
    public float m_AnimTime;
    /// <summary>
    /// Index 0 is the unselected sprite and index 1 the selected one, so at least two entries are
    /// required.
    /// </summary>
    public Sprite[] m_SelectedBtnSprite;
    public bool m_HideOnNotSeleted = true;
    /// <summary>
    /// 滑动条的种类，0为转动速度，1为倾斜速度，2为拉近拉远速度
    /// </summary>
    public int m_ID = 0;
    //拉近拉远速度的伤感图片组件
    public Image m_StarImage;
    //预留回调函数
    [HideInInspector]
    public System.Action<int> m_SelectedAcion;

    //当前值大小
    private float m_curValue = 0;
    //背景画布组件
    private CanvasGroup m_bgCanvasGroup;
    //是否被选中
    private bool m_bSelected;
    //动画开始时间
    private float m_StartTime;

    void Awake() {
        m_bgCanvasGroup = transform.Find("BG").GetComponent<CanvasGroup>();
        SetSelectedState(false);
    }
	// Use this for initialization
	void Start () {
        m_IncreaseBtn.onClick.AddListener(() => {
            ChangeValue(1);
        });
        m_DecreaseBtn.onClick.AddListener(() => {
            ChangeValue(-1);
        });
        m_SelectedBtn.onClick.AddListener(() => {
            ChangeState(true);
        });
	}

	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// 设置当前值
    /// </summary>
    private void ResetValue() {
        // The number of visible images is floor(value × count). With 4 images and a value of 0.5,
        // images 0 and 1 are shown. A value set between steps rounds down.
        int valueIndex = Mathf.FloorToInt(m_curValue * m_UIImages.Length);
        for (int i = 0; i < m_UIImages.Length; i++) {
            if (i + 1 <= valueIndex) {
                m_UIImages[i].gameObject.SetActive(true);
            }
            else {
                m_UIImages[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Setting Value redraws the images but neither clamps nor updates Toolbox; only ChangeValue
    /// does both.
    /// </summary>
    public float Value {
        get {
            return m_curValue;
        }
        set {
            m_curValue = value;
            ResetValue();
        }
    }

    /// <summary>
    /// 改变当前值
    /// </summary>
    /// <param name="value">正数为增大，负数为减小，0为不变</param>
    public void ChangeValue(int value) {
        // Each step is 1/count, and the result is clamped to 0..1. With 4 images, 0.75 plus one
        // step gives 1, and a further press stays at 1.
        m_curValue += value / (float)m_UIImages.Length;
        m_curValue = Mathf.Clamp01(m_curValue);
        ResetValue();
        UpdateVars();
    }

    private void UpdateVars() {
        switch (m_ID) {
            case 0:
                Singleton<Toolbox>.Instance.SetPanSpeed(m_curValue);
                break;
            case 1:
                Singleton<Toolbox>.Instance.SetTiltSpeed(m_curValue);
                break;
            case 2:
                Singleton<Toolbox>.Instance.SetDistSpeed(m_curValue);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 开始选中动画
    /// </summary>
    public void ChangeState(bool bSelected) {
        // Requests that match the current state do nothing, so repeated taps do not restart the
        // fade. The slider's own button only selects; deselecting needs an outside call with
        // false.
        if (m_bSelected && bSelected) {
            return;
        }
        if (!m_bSelected && !bSelected) {
            return;
        }
        m_bSelected = bSelected;

        SetSelectedBtnSprite();
        if (m_bgCanvasGroup != null && m_HideOnNotSeleted) {
            // A fade still running from the last change is ended, so only one writes the alpha.
            StopAllCoroutines();
            if (m_bSelected) {
                m_bgCanvasGroup.gameObject.SetActive(true);
                StartCoroutine(StartFadeIn());
            }
            else {
                StartCoroutine(StartFadeOut());
            }
        }
    }

    /// <summary>
    /// 开始淡入动画
    /// </summary>
    /// <returns></returns>
    IEnumerator StartFadeIn() {
        m_StartTime = Time.time;
        float curveValue = 0;
        float radio = 0;
        if(m_SelectedAcion != null) {
            // Passes this slider's m_ID to the selection callback as the fade-in begins.
            m_SelectedAcion(m_ID);
        }
        // Alpha follows the curve for m_AnimTime seconds. The loop sets no final value, so the
        // alpha from the last frame's sample is what remains.
        while (m_StartTime + m_AnimTime > Time.time ) {
            radio = (Time.time - m_StartTime) / m_AnimTime;
            curveValue = m_AnimCurve.Evaluate(radio);
            m_bgCanvasGroup.alpha = curveValue;

            yield return 0;
        }
    }

    /// <summary>
    /// 开始淡出动画
    /// </summary>
    /// <returns></returns>
    IEnumerator StartFadeOut() {
        m_StartTime = Time.time;
        float curveValue = 0;
        float radio = 0;

        while (m_StartTime + m_AnimTime > Time.time) {
            radio = (Time.time - m_StartTime) / m_AnimTime;
            curveValue = m_AnimCurve.Evaluate(radio);
            m_bgCanvasGroup.alpha = 1 - curveValue;

            yield return 0;
        }
        // The background is hidden once the fade-out has played.
        m_bgCanvasGroup.gameObject.SetActive(false);
    }

    /// <summary>
    /// 设置选中状态
    /// </summary>
    /// <param name="bSelected"></param>
    public void SetSelectedState(bool bSelected) {
        // Applies the state at once, with no fade or callback. Unlike ChangeState, it keeps the
        // background active when m_HideOnNotSeleted is false.
        m_bSelected = bSelected;
        SetSelectedBtnSprite();
        Debug.Log(gameObject.name);
        if (m_bgCanvasGroup != null) {
            if (m_HideOnNotSeleted) {
                m_bgCanvasGroup.gameObject.SetActive(bSelected);
            }
            else {
                m_bgCanvasGroup.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 设置选中按钮的图片
    /// </summary>
    private void SetSelectedBtnSprite() {
        int index = m_bSelected ? 1 : 0;
        m_SelectedBtn.GetComponent<Image>().sprite = m_SelectedBtnSprite[index];
    }
}
