/*
 * Relays tracking changes of the image target on this GameObject to an ARObjDummy, tagged with an
 * index. Init must run first: it registers as the target's event handler, stores the controller
 * and index, and passes this GameObject to the controller.
 */
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

public class ARTrackableScript: MonoBehaviour,ITrackableEventHandler{
	public ARObjDummy m_ARObjDummy = null;
	public int m_Index = -1;

	private TrackableBehaviour m_TrackableBehaviour;
	public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus,TrackableBehaviour.Status newStatus){
		// Every other status is reported as lost.
		if (newStatus == TrackableBehaviour.Status.DETECTED ||
			newStatus == TrackableBehaviour.Status.TRACKED ||
			newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED) {
			OnTrackingFound ();
		} else {
			OnTrackingLost ();
		}
	}

	public void Init(ARObjDummy dummyscript,int index){
		m_TrackableBehaviour = GetComponent<TrackableBehaviour>();
		// Without a TrackableBehaviour no events arrive, but the controller still receives this
		// object.
		if(m_TrackableBehaviour){
			m_TrackableBehaviour.RegisterTrackableEventHandler(this);
		}

		m_ARObjDummy = dummyscript;
		m_Index = index;
		m_ARObjDummy.SetTrackerObject (m_Index,this.gameObject);
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private void OnTrackingFound(){
		// The -1 default index and null controller make calls before Init do nothing.
		if (m_ARObjDummy != null&&m_Index>=0) {
			Debug.Log ("TrackerDetected:"+m_TrackableBehaviour.name);
			m_ARObjDummy.SetTrackerDetected (m_Index);
		}
	}

	private void OnTrackingLost(){
		if (m_ARObjDummy != null&&m_Index>=0) {
			m_ARObjDummy.SetTrackerLost (m_Index);
		}
	}


}
