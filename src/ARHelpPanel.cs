/*
 * Shows a full-screen help image that closes when tapped. On Start it computes a UV scale that
 * crops the texture to the screen's aspect ratio and applies it through the crop material.
 * SetEnable shows or hides the panel and records when it was shown. OnMouseDown ignores taps for
 * 0.4 seconds after that, then hides the panel and passes 0 to Toolbox's SetShowHelpState.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ARHelpPanel : MonoBehaviour
{
    private RawImage m_BGPanalImg;

    public Texture2D m_BGSourceImg;
    public Material m_CropMaterial;
    public AnimationCurve m_MovingCurve;
    public float m_AnimTime;

    [HideInInspector]
    public System.Action m_ActionAfterAnim;

    float m_StartTime;
    float m_ScreenWidth;

    float m_showTime = 0;

    void Awake()
    {
        m_BGPanalImg = GetComponent<RawImage>();
        // Computes ceil(width * 720 / height), so a 1920x1080 screen gives 1280.
        m_ScreenWidth = Convert.ToSingle(Screen.width) * 720;
        m_ScreenWidth = Mathf.Ceil(m_ScreenWidth / Convert.ToSingle(Screen.height));
    }

    void Start()
    {
        // (1, 1, 0, 0) crops nothing; below, only x or y is reduced.
        Vector4 vUVScale = Vector4.zero;
        vUVScale.w = 0;
        vUVScale.z = 0;
        vUVScale.y = 1;
        vUVScale.x = 1;

        float fScreenRatio = Convert.ToSingle(Screen.width) / Convert.ToSingle(Screen.height);

        // Without a source texture the RawImage keeps its current material and texture; with one,
        // m_CropMaterial must be assigned.
        if (m_BGSourceImg != null)
        {
            float fTexRatio = Convert.ToSingle(m_BGSourceImg.width) / Convert.ToSingle(m_BGSourceImg.height);

            // A wider texture shrinks x: a 2:1 texture on a 16:9 screen gives x = 1.778 / 2 ≈
            // 0.889 with y left at 1. A taller texture shrinks y instead.
            if (fTexRatio > fScreenRatio)
            {
                vUVScale.x = fScreenRatio / fTexRatio;
            }
            else
            {
                vUVScale.y = fTexRatio / fScreenRatio;
            }

            m_CropMaterial.SetVector("_UVScale", vUVScale);

            m_BGPanalImg.material = m_CropMaterial;
            m_BGPanalImg.texture = m_BGSourceImg;
        }
    }

    void Update()
    {
    }

    public void SetEnable(bool bEnable)
    {
        if (bEnable)
        {
            m_showTime = Time.time;
        }
        this.gameObject.SetActive(bEnable);
    }

    void OnMouseDown()
    {
        // Taps within 0.4 s of SetEnable(true) are ignored; if SetEnable was never called,
        // m_showTime stays 0.
        if (Time.time > m_showTime + 0.4f)
        {
            this.gameObject.SetActive(false);
            Singleton<Toolbox>.Instance.SetShowHelpState(0);
        }
    }
}
