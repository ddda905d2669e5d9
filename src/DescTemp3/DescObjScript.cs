using UnityEngine;

namespace DescTemp3
{
	/// <summary>
	/// Data for one described object: backdrop texture, buttons, description panels and a 3D model,
	/// matched by m_ID.
	/// </summary>
	public class DescObjScript : MonoBehaviour
	{
		public int m_ID;

		public Texture m_BGTexture;
		public GameObject[] m_Buttons;
		public GameObject[] m_DescPanels;
		public GameObject m_3DGameObj;

		// Use this for initialization
		void Start()
		{
		
		}
		
		// Update is called once per frame
		void Update()
		{
		
		}
	}
}
