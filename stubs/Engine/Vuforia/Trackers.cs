// Stand-in of the Vuforia SDK trackers: TrackerManager, ObjectTracker and StateManager over the active data sets.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public class TrackerManager
    {
        private static readonly TrackerManager s_Instance = new TrackerManager();
        private readonly ObjectTracker m_ObjectTracker = new ObjectTracker();
        private readonly StateManager m_StateManager = new StateManager();

        public static TrackerManager Instance
        {
            get { return s_Instance; }
        }

        public T GetTracker<T>() where T : Tracker
        {
            // There is only one tracker here, so asking for any tracker type other than
            // ObjectTracker or its base types gives null.
            return m_ObjectTracker as T;
        }

        public StateManager GetStateManager()
        {
            return m_StateManager;
        }

        // A new or closing AR camera starts Vuforia over: no data sets, no trackables.
        internal void Reset()
        {
            m_ObjectTracker.Reset();
        }
    }

    public abstract class Tracker
    {
        public bool IsActive { get; private set; }

        public bool Start()
        {
            IsActive = true;
            // Start always succeeds and only sets IsActive in this stub, unlike the Vuforia SDK,
            // whose Start returns false when the tracker fails to start.
            return true;
        }

        public void Stop()
        {
            IsActive = false;
        }
    }

    public class ObjectTracker : Tracker
    {
        private readonly List<DataSet> m_DataSets = new List<DataSet>();
        private readonly List<DataSet> m_Active = new List<DataSet>();

        public DataSet CreateDataSet()
        {
            DataSet dataSet = new DataSet();
            m_DataSets.Add(dataSet);
            return dataSet;
        }

        // Each image target of the set gets its own GameObject, named after the target, with a TrackableBehaviour.
        public bool ActivateDataSet(DataSet dataSet)
        {
            if (dataSet == null || !m_DataSets.Contains(dataSet) || m_Active.Contains(dataSet))
            {
                return false;
            }
            foreach (string name in dataSet.m_TargetNames)
            {
                TrackableBehaviour tb = new GameObject(name).AddComponent<TrackableBehaviour>();
                tb.m_TrackableName = name;
                dataSet.m_Trackables.Add(tb);
            }
            m_Active.Add(dataSet);
            return true;
        }

        public bool DeactivateDataSet(DataSet dataSet)
        {
            if (!m_Active.Remove(dataSet))
            {
                return false;
            }
            foreach (TrackableBehaviour tb in dataSet.m_Trackables)
            {
                if (tb != null)
                {
                    Object.Destroy(tb.gameObject);
                }
            }
            dataSet.m_Trackables.Clear();
            return true;
        }

        // The trackables of the active data sets whose GameObjects still exist.
        internal List<TrackableBehaviour> GetActiveTrackables()
        {
            List<TrackableBehaviour> trackables = new List<TrackableBehaviour>();
            foreach (DataSet dataSet in m_Active)
            {
                trackables.AddRange(dataSet.m_Trackables.FindAll(tb => tb != null));
            }
            return trackables;
        }

        internal void Reset()
        {
            foreach (DataSet dataSet in m_Active.ToArray())
            {
                DeactivateDataSet(dataSet);
            }
            m_DataSets.Clear();
            Stop();
        }
    }

    public class StateManager
    {
        public IEnumerable<TrackableBehaviour> GetTrackableBehaviours()
        {
            return TrackerManager.Instance.GetTracker<ObjectTracker>().GetActiveTrackables();
        }
    }
}
