/*
 * Renders one product node in a draggable carousel and mirrors the state of a bound
 * ProductNodeLogicClass. RefreshRefrence binds the logic object, lays out the main image and two
 * buttons from its vector params, and wires the click and long-press handlers. The container calls
 * SetOffset to place, scale and tint the node by its distance from center. Each frame Update polls
 * the logic's state and redraws the buttons when that state changes. RefreshButtonStat then
 * reconciles interactivity and long-press mode, and ShakeUpperRightButton wobbles the node while
 * the upper-right button is armed on a Ready product.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using CustomUI;


namespace StartScene.Production {
    public class ProductNodeDisplayClass : MonoBehaviour, ISubDragContentInterf {

        public float m_DisableScale = 0.8f;
        public Color m_DisableColor = Color.white;
        [Range(0,1)]
        public float m_ShakeRatio = 0.5f;
        [Range(0,1)]
        public float m_ShakeIntervel = 0.5f;

        public Texture m_Image;
        public RawImage m_RawImage_Center;
        public Button m_Button_UpperRight;
        public RawImage m_SubImage;
        public AnimationCurve m_TransitCurve;

        public Texture m_UpdateTexture;
        public Texture m_DownloadTexture;
        public Texture m_PurchaseTexture;
        public Texture m_ReadyTexture;

        /// <summary>
        /// When set, a long press arms the upper-right button only for m_DisableDeleteBtnIntervel
        /// seconds before LateDisableUpperRightButton hides it again.
        /// </summary>
        public bool m_IsDisableDeleteBtnSelf;
        public float m_DisableDeleteBtnIntervel = 5f;

        RectTransform m_Trans;
        ProductNodeLogicClass m_CoreLogic;
        LongPressButton m_LongPressButton;

        bool m_IsNodeCenter;
        bool m_IsLongPress;
        bool m_IsURButtonResume;
        /// <summary>
        /// m_bIsButtonInteractable mirrors the logic's click lock each frame.
        /// m_bUpperRightButtonInteractable is the local setting written by SetButtonStat, and the
        /// button is interactable only when both are true.
        /// </summary>
        bool m_bIsButtonInteractable;
        bool m_bUpperRightButtonInteractable;
        /// <summary>
        /// The large start value means the first SetOffset after binding is never skipped by the
        /// change threshold.
        /// </summary>
        float m_LastDistanceValue = 100000f;

        ProductNodeLogicClass.ProductNodeStat m_PrevStat = ProductNodeLogicClass.ProductNodeStat.Unknown;

        public bool RefreshRefrence(ScriptableObject obj) {
            // Resetting m_PrevStat to Unknown makes the next Update treat the state as changed and
            // redraw the buttons for the new logic object. When obj is not a
            // ProductNodeLogicClass, the method returns false and leaves the remaining fields as
            // they were.
            m_PrevStat = ProductNodeLogicClass.ProductNodeStat.Unknown;
            m_bIsButtonInteractable = false;
            m_CoreLogic = obj as ProductNodeLogicClass;
            if(m_CoreLogic == null) {
                return false;
            }
            m_DisableScale = m_CoreLogic.DisableScale;
            m_LastDistanceValue = 100000f;

            m_LongPressButton = m_SubImage.GetComponent<LongPressButton>();
            m_SubImage.texture = m_CoreLogic.GetImg();

            // Each params vector packs size in x,y and local position in z,w. Missing entries come
            // back as zero, which gives a zero size at the origin.
            Vector4 options = m_CoreLogic.ImgPosParams;
            m_SubImage.GetComponent<RectTransform>().sizeDelta = new Vector2(options.x, options.y);
            m_SubImage.GetComponent<RectTransform>().localPosition = new Vector3(options.z, options.w, 0);
            options = m_CoreLogic.CenterButtonPosParams;
            m_RawImage_Center.GetComponent<RectTransform>().sizeDelta = new Vector2(options.x, options.y);
            m_RawImage_Center.GetComponent<RectTransform>().localPosition = new Vector3(options.z, options.w, 0);
            options = m_CoreLogic.UpperRightButtonPosParams;
            m_Button_UpperRight.GetComponent<RectTransform>().sizeDelta = new Vector2(options.x, options.y);
            m_Button_UpperRight.GetComponent<RectTransform>().localPosition = new Vector3(options.z, options.w, 0);

            // Listeners are cleared before adding, so calling this again for another logic object
            // does not stack handlers.
            m_Button_UpperRight.onClick.RemoveAllListeners();
            m_LongPressButton.onLongPress.RemoveAllListeners();

            m_Button_UpperRight.onClick.AddListener(OnUpperRightButtonClick);
            m_LongPressButton.onLongPress.AddListener(OnLongPressButtonClick);

            m_IsLongPress = false;
            m_IsURButtonResume = false;

            return true;
        }

        public void SetOffset(Vector3 offset, float distancevalue) {
            m_Trans.localPosition = offset;
            // Distance is clamped to 0..1. Up to 0.05 the node counts as centered, which enables
            // raycasts on the sub image so long presses reach it, and which also gates both button
            // handlers. Position and the centered flag update on every call.
            float dis = Mathf.Abs(distancevalue);
            dis = (dis > 1) ? 1f : dis;
            if(dis > 0.05f) {
                m_SubImage.raycastTarget = false;
                m_IsNodeCenter = false;
            }
            else {
                m_SubImage.raycastTarget = true;
                m_IsNodeCenter = true;
            }

            // Scale and tint are recomputed only when the distance has moved by at least 0.001.
            // With DisableScale 0.8 and a curve value of 0.5, the scale is 1*0.5 + 0.8*0.5 = 0.9,
            // and the color is halfway between white and m_DisableColor.
            if(Mathf.Abs(m_LastDistanceValue - dis) < 0.001f) {
                return;
            }
            m_LastDistanceValue = dis;
            float charpos = m_TransitCurve.Evaluate(dis);
            float parampos = 1f * (1 - charpos) + m_DisableScale * charpos;
            m_Trans.localScale = new Vector3(parampos, parampos, parampos);
            m_SubImage.color = Color.Lerp(Color.white, m_DisableColor, charpos);
        }

        public void SetVisable(bool bVis) {
            gameObject.SetActive(bVis);
        }

        void Awake() {
            m_Trans = GetComponent<RectTransform>();
        }

        void Start() {
        }

        void Update() {
            if(m_CoreLogic != null) {
                m_bIsButtonInteractable = m_CoreLogic.IsButtonInteractable;
                ProductNodeLogicClass.ProductNodeStat curstat = m_CoreLogic.NodeStat;
                // Index 0 is the center image, whose texture signals the state. Index 1 is the
                // upper-right button: it is shown and armed during downloads, updates and their
                // pending phases, and otherwise hidden until a long press arms it on a Ready node.
                if(curstat != m_PrevStat) {
                    m_PrevStat = curstat;
                    switch(curstat) {
                    case ProductNodeLogicClass.ProductNodeStat.Downloading:
                        SetButtonStat(0, true, false, m_DownloadTexture);
                        SetButtonStat(1, true, true);
                        break;
                    case ProductNodeLogicClass.ProductNodeStat.HasUpdate:
                        SetButtonStat(0, true, true, m_UpdateTexture);
                        SetButtonStat(1, false, false);
                        break;
                    case ProductNodeLogicClass.ProductNodeStat.NotDownload:
                        SetButtonStat(0, true, true, m_DownloadTexture);
                        SetButtonStat(1, false, false);
                        break;
                    case ProductNodeLogicClass.ProductNodeStat.NotPurchase:
                        SetButtonStat(0, true, true, m_PurchaseTexture);
                        SetButtonStat(1, false, false);
                        break;
                    case ProductNodeLogicClass.ProductNodeStat.PendingDownload:
                        SetButtonStat(0, true, false, m_DownloadTexture);
                        SetButtonStat(1, true, true);
                        break;
                    case ProductNodeLogicClass.ProductNodeStat.PendingUpdate:
                        SetButtonStat(0, true, false, m_UpdateTexture);
                        SetButtonStat(1, true, true);
                        break;
                    case ProductNodeLogicClass.ProductNodeStat.Ready:
                        SetButtonStat(0, true, false, m_ReadyTexture);
                        SetButtonStat(1, false, false);
                        break;
                    case ProductNodeLogicClass.ProductNodeStat.Updating:
                        SetButtonStat(0, true, false, m_UpdateTexture);
                        SetButtonStat(1, true, true);
                        break;
                    default:
                        SetButtonStat(0, false, false, m_UpdateTexture);
                        SetButtonStat(1, false, false);
                        break;
                    }
                }

                ProductNodeLogicClass.NodeUpperRightButtonStat urstat = m_CoreLogic.NodeURButtonStat;
                // Any value other than enable clears the flag; while the flag is set during a long
                // press, RefreshButtonStat leaves long-press mode.
                switch(urstat) {
                case ProductNodeLogicClass.NodeUpperRightButtonStat.enable:
                    m_IsURButtonResume = true;
                    break;
                case ProductNodeLogicClass.NodeUpperRightButtonStat.disable:
                    m_IsURButtonResume = false;
                    break;
                default:
                    m_IsURButtonResume = false;
                    break;
                }
            }
            RefreshButtonStat();
            ShakeUpperRightButton();
        }

        void OnCenterButtonClick() {
            return;
        }
        void OnUpperRightButtonClick() {
            // Clicks count only on the centered node, and index 1 routes them to the logic's
            // upper-right action.
            if(m_CoreLogic != null && m_IsNodeCenter) {
                m_CoreLogic.OnButtonClick((int)ProductNodeLogicClass.ProductNodeButtonAction.UpperRightButton);
            }
        }
        void OnLongPressButtonClick() {
            // A long press works only on the centered node in the Ready state. It shows and arms
            // the upper-right button and turns off raycasts on the sub image.
            if(m_IsNodeCenter &&
                 m_CoreLogic != null &&
                 m_CoreLogic.NodeStat == ProductNodeLogicClass.ProductNodeStat.Ready) {
                SetButtonStat(1, true, true);
                m_SubImage.raycastTarget = false;
                m_IsLongPress = true;
                if(m_IsDisableDeleteBtnSelf) {
                    StartCoroutine(LateDisableUpperRightButton());
                }
            }
        }

        IEnumerator LateDisableUpperRightButton() {
            float startTime = Time.time;
            // The coroutine ends early without hiding if the button is disarmed meanwhile, for
            // example by OnLongPressButtonResume. After the full interval it hides the button only
            // if the node is still Ready.
            while( (Time.time - startTime) < m_DisableDeleteBtnIntervel) {
                if(!m_bUpperRightButtonInteractable) {
                    yield break;
                }
                yield return null;
            }
            if(m_CoreLogic != null &&
                 m_CoreLogic.NodeStat == ProductNodeLogicClass.ProductNodeStat.Ready) {
                SetButtonStat(1, false, false);
            }
        }

        void OnLongPressButtonResume() {
            SetButtonStat(1, false, false);
            m_IsLongPress = false;
            m_SubImage.raycastTarget = m_IsNodeCenter;
        }

        /// <summary>
        /// bInteract is stored only for index 1 and tex is used only for index 0, where a null tex
        /// clears the center image.
        /// </summary>
        void SetButtonStat(int index, bool bVis, bool bInteract, Texture tex = null) {
            if(index == 0) {
                m_RawImage_Center.gameObject.SetActive(bVis);
                m_RawImage_Center.gameObject.GetComponent<RawImage>().texture = tex;
            }
            else {
                m_Button_UpperRight.gameObject.SetActive(bVis);
                m_bUpperRightButtonInteractable = bInteract;
            }

        }

        void RefreshButtonStat() {
            // The logic's click lock overrides the local flag. Whenever the button ends up
            // disarmed, long-press mode is dropped and the sub image raycast follows the centered
            // state again.
            if(!m_bIsButtonInteractable) {
                m_Button_UpperRight.interactable = false;
                m_IsLongPress = false;
                m_SubImage.raycastTarget = m_IsNodeCenter;
            }
            else {
                m_Button_UpperRight.interactable = m_bUpperRightButtonInteractable;
                if(!m_bUpperRightButtonInteractable) {
                    m_IsLongPress = false;
                    m_SubImage.raycastTarget = m_IsNodeCenter;
                }
            }

            // Long-press mode ends when the logic signals enable, or when a Ready node has been
            // dragged off center; either way the upper-right button is hidden.
            if( (m_IsLongPress && m_IsURButtonResume) ||
                    (!m_IsNodeCenter && m_PrevStat == ProductNodeLogicClass.ProductNodeStat.Ready)) {
                OnLongPressButtonResume();
            }
        }

        void ShakeUpperRightButton() {
            if(m_CoreLogic != null &&
                    m_CoreLogic.NodeStat == ProductNodeLogicClass.ProductNodeStat.Ready) {
                if(m_bUpperRightButtonInteractable) {
                    // With both ratios at 0.5, the target swings ±0.75 degrees around z at 37.5
                    // rad/s, and each frame Slerps 80% of the way toward it.
                    float step = 0.5f * (1f + m_ShakeRatio) * Mathf.Sin(Time.time * 25f * (1f + m_ShakeIntervel));
                    Quaternion db = Quaternion.Euler(new Vector3(0, 0, step));
                    m_Trans.rotation = Quaternion.Slerp(m_Trans.rotation, db, 0.8f);
                }
                else {
                    // Rotation is set in world space, so every other case snaps the node back to
                    // no rotation.
                    m_Trans.rotation = Quaternion.Euler(Vector3.zero);
                }
            }
            else {
                m_Trans.rotation = Quaternion.Euler(Vector3.zero);
            }
        }
    }
}
