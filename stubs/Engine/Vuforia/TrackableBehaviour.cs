// Stand-in of the Vuforia SDK trackable: an image target's status, set by the camera (VuforiaHost), and its event handlers.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status
        {
            NOT_FOUND,
            DETECTED,
            TRACKED,
            EXTENDED_TRACKED
        }

        internal string m_TrackableName;
        private Status m_Status = Status.NOT_FOUND;
        private readonly List<ITrackableEventHandler> m_Handlers = new List<ITrackableEventHandler>();

        public string TrackableName
        {
            get { return m_TrackableName; }
        }

        public Status CurrentStatus
        {
            get { return m_Status; }
        }

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
        {
            if (!m_Handlers.Contains(handler))
            {
                m_Handlers.Add(handler);
            }
        }

        internal void SetStatus(Status status)
        {
            if (status == m_Status)
            {
                return;
            }
            Status previous = m_Status;
            m_Status = status;
            foreach (ITrackableEventHandler handler in m_Handlers.ToArray())
            {
                handler.OnTrackableStateChanged(previous, status);
            }
        }
    }
}
