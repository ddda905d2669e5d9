/*
 * Runs a full-screen page with a cropped background image that closes itself when tapped. Start
 * fits the background texture to the screen's aspect ratio through the crop material and hooks the
 * tap to the parent PageStackManager's PopPage. Show and close switch the object and its
 * CanvasGroup at once. The fade methods animate the CanvasGroup alpha along m_MovingCurve in
 * coroutines and run a callback at the end. Focus changes only toggle interactivity.
 */
using UnityEngine;
using UnityEngine.Assertions;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityJSON;
using SecureInfoModule;
using WebCommModule;
using UnityEngine.UI;

public class ProductNavigationClass : PageBaseClass {
    public float m_AnimTime = 0.4f;
    public Texture2D m_BGSourceImg;
    public Material m_CropMaterial;
    RawImage m_BGPanalImg;
    /// <summary>
    /// Reference height. Start overwrites m_ScreenWidth with this height scaled by the ratio of the
    /// screen's long side to its short side.
    /// </summary>
    float m_ScreenHeight = 722f;
    float m_ScreenWidth = 1284f;
    public AnimationCurve m_MovingCurve;
    PageStackManager m_ParentPageManager;

    public override int GetPageID(){return 4;}

    public override void OnInFocus() {
        UnFreezeUI();
    }

    public override void OnLostFocus() {
        FreezeUI();
    }

    public override void ShowPage() {
        gameObject.SetActive(true);
        ResetVars();
        GetComponent<CanvasGroup>().interactable = true;
        m_ShowState = SHOW_STATE_SHOW;
    }

    public override void ClosePage() {
        GetComponent<CanvasGroup>().interactable = false;
        gameObject.SetActive(false);

        m_ShowState = SHOW_STATE_HIDE;
    }

    public override void StartFadeIn(Action endAction) {
        gameObject.SetActive(true);
        StartCoroutine(FadeInCoroutine(endAction));
        // The state reports shown as soon as the fade starts, not when it ends.
        m_ShowState = SHOW_STATE_SHOW;
    }

    public override void StartFadeOut(Action endAction) {
        StartCoroutine(FadeOutCoroutine(endAction));
        m_ShowState = SHOW_STATE_HIDE;
    }

    public override void SetIntent(System.Object obj) {
    }

    void Awake() {
        // Awake expects the parent object to carry a PageStackManager, which OnButtonClick uses to
        // pop this page.
        m_ParentPageManager = transform.parent.gameObject.GetComponent<PageStackManager>();
    }

    void Start() {
        // The ratio is taken as longer side over shorter side, so portrait screens are inverted
        // below. For 1920x1080, the width becomes ceil(1920*722/1080) = ceil(1283.56) = 1284.
        float Cliping_AspectRatio = Convert.ToSingle(Screen.width) / Convert.ToSingle(Screen.height);
        if(Screen.width < Screen.height) {
            m_ScreenWidth = Convert.ToSingle(Screen.height) * m_ScreenHeight;
            m_ScreenWidth = Mathf.Ceil(m_ScreenWidth / Convert.ToSingle(Screen.width));
            Cliping_AspectRatio = (1f) / Cliping_AspectRatio;
        }
        else {
            m_ScreenWidth = Convert.ToSingle(Screen.width) * m_ScreenHeight;
            m_ScreenWidth = Mathf.Ceil(m_ScreenWidth / Convert.ToSingle(Screen.height));
        }

        m_BGPanalImg = GetComponent<RawImage>();
        Vector4 cliparam = Vector4.zero;
        cliparam.w = 0f;
        cliparam.z = 0f;
        cliparam.y = 1f;
        cliparam.x = 1f;
        if(m_BGSourceImg != null) {
            float IMG_AspectRatio = Convert.ToSingle(m_BGSourceImg.width) / Convert.ToSingle(m_BGSourceImg.height);
            // Only one axis is shrunk. For a 2048x1024 image (ratio 2.0) on a 1.78 screen, x
            // becomes 1.78/2 = 0.89 and y stays 1; an image narrower than the screen shrinks y
            // instead.
            if(IMG_AspectRatio > Cliping_AspectRatio) {
                cliparam.x = Cliping_AspectRatio / IMG_AspectRatio;
            }
            else {
                cliparam.y = IMG_AspectRatio / Cliping_AspectRatio;
            }
            m_CropMaterial.SetVector("_UVScale", cliparam);
            m_BGPanalImg.material = m_CropMaterial;

            m_BGPanalImg.texture = m_BGSourceImg;
        }

        // Listeners added from code are cleared before the pop handler is added, so one tap
        // triggers one PopPage.
        m_BGPanalImg.GetComponent<Button>().onClick.RemoveAllListeners();
        m_BGPanalImg.GetComponent<Button>().onClick.AddListener(OnButtonClick);
    }

	void Update () {
	}

    IEnumerator FadeInCoroutine(Action endAction) {
        float startTime = Time.time;

        GetComponent<CanvasGroup>().interactable = false;
        GetComponent<CanvasGroup>().alpha = 0f;

        float ratio = 0f;
        float curvevalue = 0f;
        // ratio runs from 0 toward 1 over m_AnimTime; with 0.4 s, a point 0.1 s in gives 0.25.
        // Alpha is snapped to 1 afterwards because the last frame rarely lands exactly on ratio 1.
        while(Time.time < (startTime + m_AnimTime)) {
            ratio = ((Time.time - startTime) / m_AnimTime);
            curvevalue = m_MovingCurve.Evaluate(ratio);
            GetComponent<CanvasGroup>().alpha = curvevalue;
            yield return 0;
        }
        GetComponent<CanvasGroup>().alpha = 1f;


        // Input is enabled only once both the fade and the callback have finished.
        if(endAction != null) {
            endAction();
        }
        GetComponent<CanvasGroup>().interactable = true;
    }

    IEnumerator FadeOutCoroutine(Action afterAction) {   
        float startTime = Time.time;

        GetComponent<CanvasGroup>().interactable = false;

        float ratio = 0f;
        float curvevalue = 0f;
        while(Time.time < (startTime + m_AnimTime)) {
            ratio = ((Time.time - startTime) / m_AnimTime);
            // The curve is read backwards so that fade-out mirrors fade-in.
            curvevalue = m_MovingCurve.Evaluate(1f - ratio);
            GetComponent<CanvasGroup>().alpha = curvevalue;
            yield return 0;
        }
        GetComponent<CanvasGroup>().alpha = 0f;

        if(afterAction != null) {
            afterAction();
        }
        // The page deactivates after the callback, and the Toolbox product help state is reset to
        // 0 each time a fade-out completes.
        gameObject.SetActive(false);

        Singleton<Toolbox>.Instance.SetProductHelpState(0);
    }

    void OnButtonClick() {
        m_ParentPageManager.PopPage();
    }

    void ResetVars() {
        GetComponent<CanvasGroup>().alpha = 1f;
    }
    void FreezeUI() {
        GetComponent<CanvasGroup>().interactable = false;
    }
    void UnFreezeUI() {
        GetComponent<CanvasGroup>().interactable = true;
    }
}
