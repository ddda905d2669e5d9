using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace CustomUI
{
    /// <summary>
    /// A sideways strip of items, one per added logic object, that is dragged without wrapping and
    /// settles with one item at its centre; that item's index goes to the focus action.
    /// </summary>
    public class NonLoopDragContentsClass : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        // the item prefab; its root carries an ISubDragContentInterf
        public GameObject m_ItemPrefab;
        // parent of the items (this object when empty)
        public Transform m_ContentRoot;
        public float m_CenterOffset;
        public float m_ContentDistance = 200f;
        public float m_SnapSpeed = 10f;
        // items farther from the centre than this many items are hidden
        public float m_VisibleDistance = 3f;

        List<ScriptableObject> m_Logics = new List<ScriptableObject>();
        List<ISubDragContentInterf> m_Items = new List<ISubDragContentInterf>();
        UnityAction<int> m_FocusAction;
        // strip position in items: 0 puts the first item at the centre
        float m_Position;
        float m_TargetPosition;
        bool m_bDragging;
        int m_FocusIndex = -1;
        // items are made in the strip's first Update once it is active: their Awake has run when they are
        // bound, and the page's Start calls (TextContainerClass clears its text) come before the focus report
        bool m_bPendingBuild;

        public void SetFocusAction(UnityAction<int> action)
        {
            m_FocusAction = action;
        }

        public void ClearSubContent()
        {
            foreach (ISubDragContentInterf item in m_Items)
            {
                Destroy((item as Component).gameObject);
            }
            m_Items.Clear();
            m_Logics.Clear();
            m_FocusIndex = -1;
            m_bPendingBuild = false;
        }

        /// <summary>
        /// bFocus also puts the new item at the centre.
        /// </summary>
        public void AddSubContent(ScriptableObject logic, bool bFocus)
        {
            m_Logics.Add(logic);
            if (bFocus)
            {
                FinishAddSubContent(m_Logics.Count - 1);
            }
        }

        public void FinishAddSubContent(int focusindex)
        {
            m_TargetPosition = Mathf.Clamp(focusindex, 0, Mathf.Max(0, m_Logics.Count - 1));
            m_Position = m_TargetPosition;
            m_bPendingBuild = true;
            if (gameObject.activeInHierarchy)
            {
                Build();
            }
        }

        void Build()
        {
            m_bPendingBuild = false;
            Transform root = (m_ContentRoot != null) ? m_ContentRoot : transform;
            for (int i = m_Items.Count; i < m_Logics.Count; i++)
            {
                GameObject obj = Instantiate(m_ItemPrefab);
                obj.name = m_ItemPrefab.name + i;
                obj.transform.SetParent(root, false);
                ISubDragContentInterf item = obj.GetComponent<ISubDragContentInterf>();
                item.RefreshRefrence(m_Logics[i]);
                m_Items.Add(item);
            }
            m_FocusIndex = -1;
            Layout();
        }

        void Update()
        {
            if (m_bPendingBuild)
            {
                Build();
            }
            if (m_bDragging || m_Items.Count < 1 || Mathf.Abs(m_Position - m_TargetPosition) < 0.0001f)
            {
                return;
            }
            m_Position = Mathf.Lerp(m_Position, m_TargetPosition, Mathf.Clamp01(m_SnapSpeed * Time.deltaTime));
            if (Mathf.Abs(m_Position - m_TargetPosition) < 0.001f)
            {
                m_Position = m_TargetPosition;
            }
            Layout();
        }

        /// <summary>
        /// Places the items around the centre and reports a new centre item.
        /// </summary>
        void Layout()
        {
            for (int i = 0; i < m_Items.Count; i++)
            {
                float distance = i - m_Position;
                bool bVisible = Mathf.Abs(distance) <= m_VisibleDistance;
                m_Items[i].SetVisable(bVisible);
                if (bVisible)
                {
                    m_Items[i].SetOffset(new Vector3(m_CenterOffset + distance * m_ContentDistance, 0f, 0f), distance);
                }
            }
            int focus = (m_Items.Count < 1) ? -1 : Mathf.Clamp(Mathf.RoundToInt(m_Position), 0, m_Items.Count - 1);
            if (focus != m_FocusIndex)
            {
                m_FocusIndex = focus;
                if (m_FocusAction != null)
                {
                    m_FocusAction(focus);
                }
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            m_bDragging = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (m_Items.Count < 1 || m_ContentDistance <= 0f)
            {
                return;
            }
            m_Position = Mathf.Clamp(m_Position - eventData.delta.x / m_ContentDistance, -0.5f, m_Items.Count - 0.5f);
            Layout();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            m_bDragging = false;
            m_TargetPosition = Mathf.Clamp(Mathf.Round(m_Position), 0, Mathf.Max(0, m_Items.Count - 1));
        }
    }
}
