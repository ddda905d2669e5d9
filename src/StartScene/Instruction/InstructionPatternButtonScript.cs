/*
 * Forwards a click on a pattern button to the InstructionPage1 on its parent, passing the
 * inspector-set m_Index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace StartScene.Instruction
{
    public class InstructionPatternButtonScript : MonoBehaviour
    {
        public int m_Index;

        InstructionPage1 m_ParentScript;

        // Use this for initialization
        void Start()
        {
            if (m_ParentScript == null)
            {
                m_ParentScript = transform.parent.gameObject.GetComponent<InstructionPage1>();
            }
            GetComponent<Button>().onClick.RemoveAllListeners();
            GetComponent<Button>().onClick.AddListener(onClick);
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Repeats the parent lookup from Start in case the click arrives while m_ParentScript is
        /// still null.
        /// </summary>
        void onClick()
        {
            if (m_ParentScript == null)
            {
                m_ParentScript = transform.parent.gameObject.GetComponent<InstructionPage1>();
            }
            m_ParentScript.OnSubImgClick(m_Index);
        }
    }
}
