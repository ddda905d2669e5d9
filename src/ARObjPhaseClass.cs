/*
 * Chooses a phase number for an AR object from which tracked targets are flagged, and passes phase
 * changes to the owning ARObjScript. Init fills two flag dictionaries and key sets with every
 * target ID named in m_TargetSet. While a manager is set, Update passes those collections to the
 * manager's query calls. MatchPhase then reads the flags to pick the best fully matched target
 * set, and ChangePhase forwards the result only when it differs from m_PhaseID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ARObjPhaseClass : MonoBehaviour {
	public enum TargetType
	{
		SPTarget,
		NormalTarget
	};
	[Serializable]
	public class Target {
		public int m_ID;
		public TargetType m_Type;
	};
	[Serializable]
	public class TargetSet {
		public Target[] m_Targets;
	};
	public int[] m_DestPhaseID;
	public TargetSet[] m_TargetSet;
	private int m_PhaseID;
	private ARObjManager m_Manager;
	private ARObjScript m_ObjScript;
	
	private Dictionary<int, bool> m_SpTargetDict = new Dictionary<int, bool>();
	private Dictionary<int, bool> m_NormalTargetDict = new Dictionary<int, bool>();
	private HashSet<int> m_SpTargetKeySet = new HashSet<int>();
	private HashSet<int> m_NormalTargetKeySet = new HashSet<int>();
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(m_Manager!=null)
		{
			m_Manager.QueryDetectedSPIDs(m_SpTargetDict, m_SpTargetKeySet);
			m_Manager.QueryDetectedObjIDs(m_NormalTargetDict, m_NormalTargetKeySet);
			ChangePhase(MatchPhase ());
		}
	}
	
	/// <summary>
	/// Returns the phase ID of the fully flagged set with the most targets. Ties keep the earlier
	/// index because the comparison is strict, and an empty set never wins because 0 is not above
	/// the starting 0. Example: sets of 2 and 3 targets that are both matched give the 3-target
	/// phase. A chosen ID of 0 or below returns 0. Every target ID must already be a dictionary
	/// key, which Init ensures.
	/// </summary>
	private int MatchPhase()
	{
		int nHitMaxCount = 0;
		int nHitMaxDestPhase = -1;
		int nHitMaxDestPhaseIndex = -1;
		int nTargetCount = 0;
		bool bAllMatch = true;
		for(int i=0;i<m_DestPhaseID.Length;i++)
		{
			nTargetCount = m_TargetSet[i].m_Targets.Length;
			bAllMatch = true;
			for(int j=0;j<nTargetCount;j++)
			{
				if(m_TargetSet[i].m_Targets[j].m_Type==TargetType.SPTarget)
				{
					if(m_SpTargetDict[m_TargetSet[i].m_Targets[j].m_ID]==false)
					{
						bAllMatch  = false;
						break;
					}
				}
				else
				{
					if(m_NormalTargetDict[m_TargetSet[i].m_Targets[j].m_ID]==false)
					{
						bAllMatch  = false;
						break;
					}
				}
			}
			if(bAllMatch)
			{
				if(nTargetCount>nHitMaxCount)
				{
					nHitMaxDestPhase = m_DestPhaseID[i];
					nHitMaxDestPhaseIndex = i;
					nHitMaxCount = nTargetCount;
				}
			}
			
		}
		if(nHitMaxDestPhase>0)
		{
			TargetSet matchset = m_TargetSet[nHitMaxDestPhaseIndex];
			for(int j=0;j<matchset.m_Targets.Length;j++)
			{
				if(matchset.m_Targets[j].m_Type==TargetType.SPTarget)
				{
					m_Manager.AddActiveSPObjID(matchset.m_Targets[j].m_ID);
				}
			}
		}
			
		return (nHitMaxDestPhase>0)?nHitMaxDestPhase:0;
	}
	public void Init(ARObjScript objscript)
	{
		m_SpTargetDict.Clear();
		m_NormalTargetDict.Clear();
		m_SpTargetKeySet.Clear();
		m_NormalTargetKeySet.Clear();
		
		int nTargetID = -1;
		for(int i=0;i<m_TargetSet.Length;i++)
		{
			for(int j=0;j<m_TargetSet[i].m_Targets.Length;j++)
			{
				nTargetID = m_TargetSet[i].m_Targets[j].m_ID;
				if(m_TargetSet[i].m_Targets[j].m_Type==TargetType.SPTarget)
				{
					if(!m_SpTargetDict.ContainsKey(nTargetID))
					{
						m_SpTargetDict.Add(nTargetID, false);
						m_SpTargetKeySet.Add(nTargetID);
					}
				}
				else
				{
					if(!m_NormalTargetDict.ContainsKey(nTargetID))
					{
						m_NormalTargetDict.Add(nTargetID, false);
						m_NormalTargetKeySet.Add(nTargetID);
					}
				}
			}
		}
		m_ObjScript = objscript;
		m_PhaseID = 0;
	}
	/// <summary>
	/// Clearing the manager also drops the phase to 0 without telling the script, so a later
	/// nonzero match after reattaching counts as a change.
	/// </summary>
	public void SetManager(ARObjManager manager)
	{
		m_Manager = manager;
		if(manager==null)
			m_PhaseID = 0;
	}
	private void ChangePhase(int destPhase)
	{
		if(m_PhaseID!=destPhase&&m_ObjScript!=null)
		{
			m_PhaseID = destPhase;
			m_ObjScript.ChangePhase(destPhase);
		}
	}
	public int GetCurrentPhase()
	{
		return m_PhaseID;
	}
}
