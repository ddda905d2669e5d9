/*
 * A topic button that reports its ID to the description canvas when clicked, and fades by changing
 * only the alpha of its image and label colors.
 */
using UnityEngine;
using UnityEngine.UI;
namespace DescTemp1
{
public class DescButtonClass : MonoBehaviour
{
		private int m_ButtonID;
		private DescCanvasScript m_DescCanvasScript;
		private Text m_Text;

		private Image m_ButtonImg;
		
		private Color m_Color=Color.white;
		private Color m_FontColor=Color.white;
		// Use this for initialization
		void Start()
		{
		
		}
		
		// Update is called once per frame
		void Update()
		{
		
		}
		public void SetAlpha(float alpha)
		{
			m_Color.a=alpha;
			m_FontColor.a=alpha;
			m_Text.color=m_FontColor;
			m_ButtonImg.color=m_Color;
		}

		public void Init(string ButtonText, int buttonid, GameObject DescCanvasObj)
		{
			m_ButtonImg=GetComponent<Image>();
			m_Text=transform.FindChild("Text").GetComponent<Text>();
			m_DescCanvasScript=DescCanvasObj.GetComponent<DescCanvasScript>();

			m_ButtonID=buttonid;
			GetComponent<Button>().onClick.AddListener(ClickFunc);
			m_Text.text=ButtonText;

			// The colors are cached here so that SetAlpha keeps the prefab's RGB; SetAlpha needs
			// Init to have run first, because the image and text are looked up only here.
			m_Color=m_ButtonImg.color;
			m_FontColor=m_Text.color;
		}
		void ClickFunc()
		{
			m_DescCanvasScript.OnDescButtonClick(m_ButtonID);
		}
}
}
