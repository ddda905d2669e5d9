using UnityEngine;
namespace DescTemp1
{
/// <summary>
/// Per-object topic and animation data; SetVisble toggles the whole GameObject.
/// </summary>
public class DescObjectScript : MonoBehaviour
{
		public int[] m_SubTopicID;
		public string[] m_AnimationNames;

		public void SetVisble(bool bVis)
		{
			gameObject.SetActive (bVis);
		}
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
