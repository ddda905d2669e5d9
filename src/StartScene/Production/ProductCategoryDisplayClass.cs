/*
 * Displays one product category as a toggle whose textures, sizes and notice-icon placement come
 * from a ProductCategoryLogicClass passed to RefreshRefrence. Selection state lives in the logic
 * object. Turning the toggle on forwards SetOn to it, and turning it off is reverted unless the
 * logic is already off. Update copies the logic's off state and update flag back into the view
 * every frame. A drag container calls SetOffset with the item's position and distance, and items
 * whose absolute distance exceeds disabledistance stop accepting clicks.
 */
using UnityEngine;
using UnityEngine.UI;

using CustomUI;


namespace StartScene.Production
{
    public class ProductCategoryDisplayClass : MonoBehaviour, ISubDragContentInterf
    {

        #region 私有域变量定义
        private Texture m_Texture_Enable;
        private Texture m_Texture_Disable;
        private Toggle m_Toggle;
        private RectTransform m_Trans;
        ProductCategoryLogicClass m_CoreLogic;
        #endregion 私有域变量定义

        #region 序列化域变量定义
        public RawImage m_ImgPanel;
        public Image m_NoticeIconPanel;
        /// <summary>
        /// Items with an absolute SetOffset distance above this value are not clickable; with the
        /// default 2.0, a distance of -2.5 disables the toggle and 1.5 enables it.
        /// </summary>
        public float disabledistance = 2.0f;
        public Color m_DisableNoticeIconColor = Color.white;
        #endregion 序列化域变量定义

        float m_LastDistanceValue = 100000.0f;
        bool m_PrevHasUpdate = false;

        public bool RefreshRefrence(ScriptableObject obj)
        {
            // Reset so the next Update compares the new logic's HasUpdate against false and shows
            // the notice icon if the flag is set, since the icon is hidden below.
            m_PrevHasUpdate = false;

            m_CoreLogic = obj as ProductCategoryLogicClass;
            // Any object that is not a ProductCategoryLogicClass, including null, leaves the view
            // unconfigured and returns false.
            if (m_CoreLogic == null)
            {
                return false;
            }

            m_Texture_Enable = m_CoreLogic.GetImg(0);
            m_Texture_Disable = m_CoreLogic.GetImg(1);

            GetComponent<RectTransform>().sizeDelta = m_CoreLogic.ClickSize;

            // x and y give the image size and z and w its local position; a missing resource
            // yields zeros.
            Vector4 paramvalues = m_CoreLogic.ImgPosParams;
            m_ImgPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(paramvalues.x, paramvalues.y);
            m_ImgPanel.GetComponent<RectTransform>().localPosition = new Vector3(paramvalues.z, paramvalues.w, 0);

            paramvalues = m_CoreLogic.NoticeIconPosParams;
            m_NoticeIconPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(paramvalues.x, paramvalues.y);
            m_NoticeIconPanel.GetComponent<RectTransform>().localPosition = new Vector3(paramvalues.z, paramvalues.w, 0);
            m_NoticeIconPanel.gameObject.SetActive(false);

            GetComponent<Toggle>().isOn = m_CoreLogic.IsOn;
            SetState(m_Toggle.isOn);

            m_Toggle = GetComponent<Toggle>();
            m_Toggle.onValueChanged.RemoveAllListeners();
            m_Toggle.onValueChanged.AddListener(OnValueChange);

            return true;
        }


        public void SetOffset(Vector3 offset, float distancevalue)
        {            
            m_Trans.localPosition = offset;
            float tmpdistancevalue = Mathf.Abs(distancevalue);
            if (tmpdistancevalue > disabledistance)
            {
                m_Toggle.interactable = false;
            }
            else
            {
                m_Toggle.interactable = true;
            }

            // The distance is stored only when it moves by 0.001 or more; within this class the
            // stored value is read only by this comparison.
            if( Mathf.Abs(m_LastDistanceValue - tmpdistancevalue) < 0.001f)
            {
                return;
            }

            m_LastDistanceValue = tmpdistancevalue;
        }

        public void SetVisable(bool bVis)
        {
            gameObject.SetActive(bVis);
        }

        private void Awake()
        {
            // Cached in Awake because SetOffset, Update and OnValueChange use these references
            // directly.
            m_Toggle = GetComponent<Toggle>();
            m_Trans = GetComponent<RectTransform>();
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (m_CoreLogic != null)
            {
                // Deselection flows from the logic to the toggle; this code turns the toggle off
                // but never turns it on.
                if (m_CoreLogic.IsOn == false)
                {
                    m_Toggle.isOn = false;
                }

                // The icon's visibility changes only when HasUpdate flips, not on every frame.
                if(m_PrevHasUpdate != m_CoreLogic.HasUpdate )
                {
                    m_PrevHasUpdate = m_CoreLogic.HasUpdate;
                    m_NoticeIconPanel.gameObject.SetActive(m_PrevHasUpdate);
                }
            }
            // Textures are reapplied every frame from the toggle, so they follow changes made by
            // Update, OnValueChange or the Toggle itself.
            SetState(m_Toggle.isOn);
        }


        void OnValueChange(bool bOn)
        {
            if (m_CoreLogic != null)
            {
                if (bOn == true)
                {
                    m_CoreLogic.SetOn();
                }
                else
                {
                    // 检查当前Toggle是否是唯一选中的toggle
                    if (m_CoreLogic.ValidateSetOff() == false)
                    {
                        // ValidateSetOff is false while the logic is on, so a user click cannot
                        // clear a selected category; the toggle snaps back on.
                        m_Toggle.isOn = true;
                    }
                }
            }
        }

        void SetState( bool bOn )
        {
            if (bOn == true)
            {
                m_ImgPanel.texture = m_Texture_Enable;
                m_NoticeIconPanel.color = Color.white;
            }
            else
            {
                m_ImgPanel.texture = m_Texture_Disable;
                m_NoticeIconPanel.color = m_DisableNoticeIconColor;
            }
        }
    }
}
