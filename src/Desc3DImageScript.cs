/*
 * Shows a RenderTexture in a RawImage and fades it in or out by setting all four colour channels
 * from one AnimationCurve over m_AnimTime seconds. Start sets the image to black and fully
 * transparent. StartFadeIn and StartFadeOut each stop any running coroutine before starting their
 * own. When a fade finishes, the colour is set to its end value and m_ActionAfterAnim runs once,
 * then is cleared. GetScreenRect converts the image's anchors and offsets into a screen-pixel
 * Rect, scaling offsets by screen height over a 720-unit reference height.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Desc3DImageScript : MonoBehaviour
{
    public AnimationCurve m_MovingCurve;

    public float m_AnimTime;

    /// <summary>
    /// Runs when the next fade completes and is then cleared; if a fade is interrupted by a new
    /// Start call, the callback is kept for the fade that replaces it.
    /// </summary>
    [HideInInspector]
    public System.Action m_ActionAfterAnim;

    float m_StartTime;

    RawImage m_RawImg;

    /// <summary>
    /// Shared by both fades and SetAlpha. Each write in this class sets r, g, b and a to the same
    /// value, so the image darkens toward black as it becomes transparent.
    /// </summary>
    Color m_Color = Color.white;

    private void Awake()
    {
        if (m_RawImg == null)
        {
            m_RawImg = GetComponent<RawImage>();
            Debug.Log("RawImage Awake");
        }
    }

    /// <summary>
    /// 設定RenderTexture
    /// </summary>
    /// <param name="RT">Render的物件</param>
    public void SetRT(RenderTexture RT)
    {
        GetComponent<RawImage>().texture = RT;
    }

    // Start is called before the first frame update
    void Start()
    {
        m_Color.r = 0;
        m_Color.g = 0;
        m_Color.b = 0;
        m_Color.a = 0;
        m_RawImg.color = m_Color;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 以Screen做為座標系，計算出現在這個畫面的給位置與尺寸，給相機確認要渲染的區域，以及OpenCV判斷用
    /// </summary>
    /// <returns>回傳值為Rect，包含了給位置與尺寸資訊</returns>
    public Rect GetScreenRect()
    {
        // Fetched again here as well as in Awake, in case this runs before Awake has cached it.
        if (m_RawImg == null)
        {
            m_RawImg = GetComponent<RawImage>();
        }

        float RefH = 720f;//因為Canvas設定依高度縮放，所以用高度來修正比例
        float nowW = System.Convert.ToSingle(Screen.width);//目前螢幕的寬度
        float nowH = System.Convert.ToSingle(Screen.height);//目前螢幕的高度

        float ScaleRatio;
        // Example: on a 1080-pixel-high screen, ScaleRatio is 1080 / 720 = 1.5, so an offset of
        // 100 canvas units becomes 150 pixels.
        ScaleRatio = nowH / RefH;//畫布尺寸相對於參考尺寸RefH的比例

        Rect GetRect;
        GetRect = new Rect();

        //假設其錨點固定於左下角的個數值
        float AnchorOrigX = m_RawImg.rectTransform.anchorMin.x * nowW;
        float AnchorOrigY = m_RawImg.rectTransform.anchorMin.y * nowH;
        float AnchorOppoX = m_RawImg.rectTransform.anchorMax.x * nowW;
        float AnchorOppoY = m_RawImg.rectTransform.anchorMax.y * nowH;

        //成為XY位置。Y反轉，因為anchor min原點在左下，顯示座標原點在左上
        GetRect.x = AnchorOrigX + m_RawImg.rectTransform.offsetMin.x * ScaleRatio;
        // Trace: with both anchors at 0, offsetMin (10, 20), offsetMax (110, 220) and ratio 1.5,
        // this gives x = 15, y = -330, width = 150 and height = 300.
        GetRect.y = AnchorOrigY - m_RawImg.rectTransform.offsetMax.y * ScaleRatio;
        //成為寬高尺寸
        GetRect.height = AnchorOppoY - AnchorOrigY + (m_RawImg.rectTransform.offsetMax.y - m_RawImg.rectTransform.offsetMin.y) * ScaleRatio;
        GetRect.width = AnchorOppoX - AnchorOrigX + (m_RawImg.rectTransform.offsetMax.x - m_RawImg.rectTransform.offsetMin.x) * ScaleRatio;
        Debug.Log(GetRect);
        return GetRect;
    }

    IEnumerator FadeinCoroutine()
    {
        m_StartTime = Time.time;
        float ratio = 0.0f;
        float curvevalue = 0.0f;
        // The loop runs once per frame until m_AnimTime has passed; if m_AnimTime is 0 or less,
        // the body never runs (so there is no division by zero) and the end colour is applied at
        // once.
        while (Time.time < m_StartTime + m_AnimTime)
        {
            // ratio rises from 0 toward 1; for example, 0.25 s into a 1 s fade the curve is
            // evaluated at 0.25.
            ratio = (Time.time - m_StartTime) / m_AnimTime;
            curvevalue = m_MovingCurve.Evaluate(ratio);
            m_Color.r = curvevalue;
            m_Color.g = curvevalue;
            m_Color.b = curvevalue;
            m_Color.a = curvevalue;

            m_RawImg.color = m_Color;
            yield return 0;
        }
        // The end colour is set explicitly because the last in-loop ratio is below 1 and the curve
        // may not reach exactly 1.
        ratio = 1.0f;
        m_Color.r = 1.0f;
        m_Color.g = 1.0f;
        m_Color.b = 1.0f;
        m_Color.a = 1.0f;
        m_RawImg.color = m_Color;

        if (m_ActionAfterAnim != null)
        {
            m_ActionAfterAnim();
            m_ActionAfterAnim = null;
        }
        yield break;
    }

    IEnumerator FadeoutCoroutine()
    {
        m_StartTime = Time.time;
        float ratio = 0.0f;
        float curvevalue = 0.0f;
        while (Time.time < m_StartTime + m_AnimTime)
        {
            ratio = (Time.time - m_StartTime) / m_AnimTime;
            curvevalue = m_MovingCurve.Evaluate(ratio);
            //從曲線值反轉，因為該曲線為Fade In用
            curvevalue = 1.0f - curvevalue;
            m_Color.r = curvevalue;
            m_Color.g = curvevalue;
            m_Color.b = curvevalue;
            m_Color.a = curvevalue;

            m_RawImg.color = m_Color;
            yield return 0;
        }
        // A fade-out always ends fully black and transparent, whatever value the inverted curve
        // reached last.
        ratio = 1.0f;
        m_Color.r = 0.0f;
        m_Color.g = 0.0f;
        m_Color.b = 0.0f;
        m_Color.a = 0.0f;
        m_RawImg.color = m_Color;

        if (m_ActionAfterAnim != null)
        {
            m_ActionAfterAnim();
            m_ActionAfterAnim = null;
        }
        yield break;
    }

    public void StartFadeIn()
    {
        // A running fade is stopped first, so two fades never fight over the colour.
        StopAllCoroutines();
        StartCoroutine(FadeinCoroutine());
    }

    public void StartFadeOut()
    {
        StopAllCoroutines();
        StartCoroutine(FadeoutCoroutine());
    }

    /// <summary>
    /// Writes the same shared colour directly without stopping coroutines, so a running fade
    /// overwrites this value on its next frame.
    /// </summary>
    public void SetAlpha(float alpha)
    {
        m_Color.r = alpha;
        m_Color.g = alpha;
        m_Color.b = alpha;
        m_Color.a = alpha;

        m_RawImg.color = m_Color;
    }
}
