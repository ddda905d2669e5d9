/*
 * Lends out VideoPlayerControlClass instances from m_Controls by index. QueryFreeController marks
 * the first free slot as taken and returns it, or -1 when all are taken. GetController maps an
 * index to its controller. ReleaseControlClass stops that controller, drops its render texture and
 * frees the slot.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VideoControl
{
    public class VideoPlayerControlManager : MonoBehaviour
    {
        public VideoPlayerControlClass[] m_Controls;
        /// <summary>
        /// Parallel to m_Controls and built in Awake, so the array must be filled before then.
        /// </summary>
        private List<bool> m_Free;

        // Use this for initialization
        void Awake()
        {
            m_Free = new List<bool>();
            m_Free.Clear();
            for (int index = 0; index < m_Controls.Length; ++index)
                m_Free.Add(true);
        }

        void Start()
        {

        }

        private void Update()
        {
        }

        public int QueryFreeController()
        {
            // The lock makes the check-and-mark one step for callers that lock the same list.
            lock (m_Free)
            {
                for (int index = 0; index < m_Free.Count; ++index)
                {
                    if (m_Free[index])
                    {
                        m_Free[index] = false;
                        return index;
                    }
                }
            }
            return -1;
        }

        public void ReleaseControlClass(int index)
        {
            // Out-of-range indices are ignored, including -1 from a failed query.
            if (index >= 0 && index < m_Controls.Length)
            {
                m_Controls[index].StopMovie(true);
                lock (m_Free)
                {
                    m_Free[index] = true;
                }
            }
        }

        public VideoPlayerControlClass GetController(int index)
        {
            if (index >= 0 && index < m_Controls.Length)
                return m_Controls[index];
            return null;
        }

    }

}
