/*
 * Text holder whose height follows its Text child every frame plus a fixed margin, and which jumps
 * back to its origin whenever new text is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace StartScene.Production {
	public class ProductTextContainerClass : MonoBehaviour
	{
		public Text m_Text;
		public float m_LargerToContentSizeY = 10f;
		private RectTransform m_RectTrans;
		
		// Use this for initialization
		void Awake ()
		{
			m_RectTrans = GetComponent<RectTransform> ();
		}

		void Start(){
			m_RectTrans.localPosition = new Vector3 (0, 0, 0);
		}
		
		// Update is called once per frame
		void Update ()
		{
			// Example: a text height of 200 with the margin at 10 gives 210.
			m_RectTrans.sizeDelta = new Vector2(m_RectTrans.sizeDelta.x, m_Text.rectTransform.sizeDelta.y + m_LargerToContentSizeY);
		}

		public void SetText(string text){
			if (m_RectTrans != null) {
				m_RectTrans.localPosition = new Vector3 (0, 0, 0);
			}
			m_Text.text = text;
		}

	}

}
