/*
 * Drives the overlay shown during scene changes: a background panel slides on or off screen along
 * an animation curve while a second panel spins. SetCanvasWidth should run after Awake and before
 * either slide coroutine, since the slides use the width it stores, and it also sets up the
 * cropped background image.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

public class SceneTransitObjScript : MonoBehaviour {

    public RawImage m_BGPanelImg;
    public RawImage m_AnimPanelImg;
    public Texture2D m_BGSourceImg;
    public Material m_CropMaterial;
    public AnimationCurve m_MovingCurve;
    public float m_AnimTime;

    private RectTransform m_BGRectTrans;
    private RectTransform m_AnimRectTrans;

    /// <summary>
    /// Slide distances; SetCanvasWidth replaces the width, the height stays 720.
    /// </summary>
    private float m_ScreenWidth = 1280f;
    private float m_ScreenHeight = 720f;
    
    // Use this for initialization
	void Awake () 
    {
        m_BGRectTrans = m_BGPanelImg.GetComponent<RectTransform>();
        m_AnimRectTrans = m_AnimPanelImg.GetComponent<RectTransform>();
	}

    void Start()
    {

    }

    /// <summary>
    /// Crops the background to the screen's aspect by shrinking one UV axis and handing the result
    /// to the material's _UVScale. For a 1920x1080 screen (ratio 1.778) and a 2048x1024 image
    /// (ratio 2.0) the image is wider, so x becomes 0.889 and y stays 1. Without a source image,
    /// the material and texture are left as they are.
    /// </summary>
    public void SetCanvasWidth(float canvaswidth)
    {
        Debug.Log(canvaswidth);
        m_ScreenWidth = canvaswidth;
        Vector4 uvscale = Vector4.zero;
        uvscale.w = 0;
        uvscale.z = 0;
        uvscale.y = 1.0f;
        uvscale.x = 1.0f;

        float canvasratio = System.Convert.ToSingle(Screen.width) / System.Convert.ToSingle(Screen.height);
        if (m_BGSourceImg != null)
        {
            float imageratio = System.Convert.ToSingle(m_BGSourceImg.width) / System.Convert.ToSingle(m_BGSourceImg.height);
            if (imageratio > canvasratio)
            {
                uvscale.x = canvasratio / imageratio;
            }
            else
            {
                uvscale.y = imageratio / canvasratio;
            }
            m_CropMaterial.SetVector("_UVScale", uvscale);
            m_BGPanelImg.material = m_CropMaterial;
            m_BGPanelImg.texture = m_BGSourceImg;
        }
    }

	// Update is called once per frame
	void Update () 
    {
        // Spins 360 degrees per second regardless of frame rate.
        m_AnimRectTrans.Rotate(0, 0, 360 * Time.deltaTime );
	}

    public void ShowBG()
    {
        m_BGRectTrans.localPosition = new Vector3(0, 0, 0);
    }

    public void HideBG()
    {
        // One canvas width to the left, fully out of view.
        m_BGRectTrans.localPosition = new Vector3(-m_ScreenWidth, 0, 0);
    }

    /// <summary>
    /// fade in the BG 
    /// </summary>
    /// <param name="type">BG Direction:0:From Left,1:From Top,2:From Right,3:From Bottom</param>
    /// <returns></returns>
    public IEnumerator FadeinCoroutine(int type)
    {
        // Snaps the panel to an offset one canvas width or height away, then moves it to the
        // centre as offset * (1 - curve). Type 0 uses negative x, 1 negative y, 2 positive x, any
        // other value positive y. With type 2, width 1280 and a curve value of 0.25, x is 960.
        float startTime = Time.time;
        float ratio = 0;
        float curvevalue = 0;

        Vector3 tempPos = Vector3.zero;
        switch (type)
        {
            case 0:
                tempPos = new Vector3(-m_ScreenWidth, 0, 0);
                break;
            case 1:
                tempPos = new Vector3(0, -m_ScreenHeight, 0);
                break;
            case 2:
                tempPos = new Vector3(m_ScreenWidth, 0, 0);
                break;
            default:
                tempPos = new Vector3(0, m_ScreenHeight, 0);
                break;
        }
        m_BGRectTrans.localPosition = tempPos;

        while (Time.time < startTime + m_AnimTime)
        {
            ratio = (Time.time - startTime) / m_AnimTime;

            curvevalue = m_MovingCurve.Evaluate(ratio);
            curvevalue = 1.0f - curvevalue;
            m_BGRectTrans.localPosition = tempPos * curvevalue;
            yield return null;
        }
        ratio = 1.0f;
        // Snaps to the centre so the end position does not depend on the last frame's time or the
        // curve's final value.
        m_BGRectTrans.localPosition = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Fade Out BG
    /// </summary>
    /// <param name="type">BG Direction:0:From Left,1:From Top,2:From Right,3:From Bottom</param>
    /// <returns></returns>
    public IEnumerator FadeoutCoroutine(int type)
    {
        // Reverse slide from the current position toward the same offsets, as offset * curve,
        // ending exactly on the offset.
        float startTime = Time.time;
        float ratio = 0;
        float curvevalue = 0;

        Vector3 tempPos = Vector3.zero;
        switch (type)
        {
            case 0:
                tempPos = new Vector3(-m_ScreenWidth, 0, 0);
                break;
            case 1:
                tempPos = new Vector3(0, -m_ScreenHeight, 0);
                break;
            case 2:
                tempPos = new Vector3(m_ScreenWidth, 0, 0);
                break;
            default:
                tempPos = new Vector3(0, m_ScreenHeight, 0);
                break;
        }

        while (Time.time < startTime + m_AnimTime)
        {
            ratio = (Time.time - startTime) / m_AnimTime;

            curvevalue = m_MovingCurve.Evaluate(ratio);
            m_BGRectTrans.localPosition = tempPos * curvevalue;
            yield return null;
        }
        ratio = 1.0f;
        m_BGRectTrans.localPosition = tempPos;
    }
}
