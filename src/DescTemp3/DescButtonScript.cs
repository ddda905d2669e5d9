/*
 * A button placed under a given parent at its set anchored position, which forwards its ID to a
 * DescShowManager when clicked.
 */
using UnityEngine;

namespace DescTemp3
{
	public class DescButtonScript : MonoBehaviour
	{
		public float 		m_PosX;
		public float 		m_PosY;
		public int 			m_ButtonID;

		
		private DescShowManager m_DescShow;
		// Use this for initialization
		void Start()
		{
			
		}
		
		// Update is called once per frame
		void Update()
		{
			
		}

		void onButtonClick()
		{
			m_DescShow.OnButtonClick(m_ButtonID);
		}
		public void Init(GameObject parentObj, DescShowManager descShow)
		{
			RectTransform rtrans=GetComponent<RectTransform>();
			// Passing false keeps the prefab's local values rather than its world position when it
			// moves under the parent.
			rtrans.SetParent(parentObj.transform, false);
			rtrans.anchoredPosition3D=new Vector3(m_PosX, m_PosY, 0f);

			m_DescShow=descShow;
			GetComponent<UnityEngine.UI.Button>().onClick.AddListener(onButtonClick);
		}
	}
}
