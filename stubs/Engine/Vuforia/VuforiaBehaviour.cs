// Stand-in of the Vuforia SDK's AR camera behaviour, and the camera's view for the host: which image targets it sees.
using System;
using UnityEngine;

namespace Vuforia
{
    public class VuforiaBehaviour : MonoBehaviour
    {
        private static VuforiaBehaviour s_Instance;

        public event Action<bool> OnApplicationPauseEvent;

        public static VuforiaBehaviour Instance
        {
            get { return s_Instance; }
        }

        void Awake()
        {
            s_Instance = this;
            TrackerManager.Instance.Reset();
        }

        void OnDestroy()
        {
            if (s_Instance == this)
            {
                s_Instance = null;
                TrackerManager.Instance.Reset();
            }
        }

        // The engine sends this when the app goes to the background and back (EngineHost.SetPaused).
        void OnApplicationPause(bool pause)
        {
            if (OnApplicationPauseEvent != null)
            {
                OnApplicationPauseEvent(pause);
            }
        }
    }

    public static class VuforiaHost
    {
        // found -> TRACKED, lost -> NOT_FOUND on every active trackable of that name; false when there is none.
        public static bool SetTargetStatus(string targetName, bool found)
        {
            bool any = false;
            foreach (TrackableBehaviour tb in TrackerManager.Instance.GetStateManager().GetTrackableBehaviours())
            {
                if (tb.TrackableName == targetName)
                {
                    tb.SetStatus(found ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NOT_FOUND);
                    any = true;
                }
            }
            return any;
        }

    }
}
