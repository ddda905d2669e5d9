/*
 * Turns parallel inspector arrays into a rule table that decides what happens when an object is
 * clicked. Row i of m_Phase, m_ClickID, m_CurrentStates, m_ClickAction, m_DestIndex and
 * m_PostAnimIndex together describe one rule. InitPhaseStateLogic groups the rules by phase and
 * then by click ID into LogicState lists, and it must run before any lookup. GetAction takes a
 * phase, a click ID and a map of current state values, and returns the best-matching rule or a
 * NoAction default. GetPhaseIdleAnimIndex reads click ID -1 as the phase's idle entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class ARObjLogicClass : MonoBehaviour {

    /// <summary>
    /// One condition: the state stored under Index must equal State, or must differ from it.
    /// </summary>
    [System.Serializable]
    public class StateExpression
    {
        public int Index = 0;
        public StatePairOp OP = StatePairOp.Equal;
        public int State = 0;
    }

    [System.Serializable]
    public class StateBlock
    {
        public List<StateExpression> m_States;
    }

    public enum ClickAction
    {
        PlayTriggerAnim = 0,
        SwitchScene,
        NoAction,
    }

    public enum StatePairOp
    {
        Equal =0,
        NotEqual,
    }

    public class StateCondition
    {
        private StatePairOp OP = StatePairOp.Equal;
        private int Value = 0;
        public StateCondition(StateExpression exp)
        {
            OP = exp.OP;
            Value = exp.State;
        }

        ///<summary>
        /// Returns a negative value when the condition is not met, a positive value otherwise.
        ///</summary>
        public int MeetCondition(int comparevalue)
        {
            // IsMeetCondition reads only the sign of the result; the magnitudes 2 and 1 are not
            // compared anywhere in this class.
            if (OP == StatePairOp.Equal)
            {
                return comparevalue == Value ? 2 : -1;
            }
            else
            {
               return comparevalue == Value ? -1 : 1;
            }
        }
    }

    public int[] m_Phase;
    public int[] m_ClickID;
    public int[] m_CurrentAniStateID;
    public StateBlock[] m_CurrentStates;
    public ClickAction[] m_ClickAction;
    public int[] m_DestIndex;
    public int[] m_PostAnimIndex;

    /// <summary>
    /// Returned whenever no rule applies: NoAction, destination -1 and post-animation -1.
    /// </summary>
    private LogicState m_DefaultAction;
    
    /// <summary>
    /// Keyed by phase, then by click ID, and holds the rules for that click in array order.
    /// </summary>
    private  Dictionary<int, Dictionary<int, List<LogicState>>> m_PhaseClickMapping = new Dictionary<int, Dictionary<int, List<LogicState>>>();

    public class LogicState
    {
        /// <summary>
        /// Maps each state key to the conditions on it, as built by InitStateCondition.
        /// </summary>
        public Dictionary<int, List<StateCondition>> m_CurrentStates;
        public int m_ClickID;
        public ClickAction m_Action;
        public int m_ActionDest;
        public int m_PostAnimIndex;

        public LogicState(int clickID,ClickAction action,int actionDest,int postAnimIndex)
        {
            m_CurrentStates = new Dictionary<int, List<StateCondition>>();
            m_ClickID = clickID;
            m_Action = action;
            m_ActionDest = actionDest;
            m_PostAnimIndex = postAnimIndex;
        }
    }

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void InitPhaseStateLogic()
    {
        m_DefaultAction = new LogicState(0, ClickAction.NoAction, -1, -1);
        m_PhaseClickMapping.Clear();

        // On a mismatch the table stays empty, so every GetAction call returns the default.
        if (m_ClickID.Length != m_ClickAction.Length || m_CurrentStates.Length != m_ClickID.Length || m_DestIndex.Length != m_ClickAction.Length)
        {
            return;
        }

        bool bUsePostAnim = true;
        // Without a matching post-animation array, every rule gets post-animation index -1.
        if (m_PostAnimIndex.Length != m_ClickID.Length)
        {
            bUsePostAnim = false;
        }

        // If the phase array's length differs, every row is loaded without filtering under phase
        // 0.
        if (m_Phase.Length != m_ClickID.Length)
        {
            if (m_ClickID.Length > 0)
            {
               InitSubStateLogic(-1,bUsePostAnim);
            }
            return;
        }

        for (int i = 0; i < m_Phase.Length; ++i)
        {
            // The check builds each distinct phase only once, even when many rows share it.
            if (!m_PhaseClickMapping.ContainsKey(m_Phase[i]))
            {
                InitSubStateLogic(m_Phase[i],bUsePostAnim);
            }
        }
    }


    private void InitSubStateLogic(int phase,bool bInitPostState)
    {
        // A phase below zero means no filtering, so every row goes into phase 0.
        int curPhase = phase < 0 ? 0 : phase;
        m_PhaseClickMapping.Add(curPhase, new Dictionary<int, List<LogicState>>());
        Dictionary<int, List<LogicState>> clickMapping = m_PhaseClickMapping[curPhase];
        for (int i = 0; i < m_ClickID.Length; ++i)
        {
            if (phase >= 0 && m_Phase[i] != phase)
            {
                continue;
            }
            if (!clickMapping.ContainsKey(m_ClickID[i]))
            {
                clickMapping.Add(m_ClickID[i], new List<LogicState>());
            }
            LogicState curState = new LogicState(m_ClickID[i], m_ClickAction[i], m_DestIndex[i], bInitPostState ? m_PostAnimIndex[i] : -1);
            InitStateCondition(m_CurrentStates[i], curState.m_CurrentStates);
            clickMapping[m_ClickID[i]].Add(curState);
        }
    }

    public LogicState GetAction(int clickID,Dictionary<int,int> currentStates,int phase)
    {
        if (m_PhaseClickMapping.ContainsKey(phase))
        {
            Dictionary<int, List<LogicState>> conditions = m_PhaseClickMapping[phase];
            if (conditions.ContainsKey(clickID))
            {
                return GetMatchAction(conditions[clickID], currentStates);  
            }
        }
        return m_DefaultAction;
    }

    public int GetPhaseIdleAnimIndex(int phase)
    {
        if(m_PhaseClickMapping.ContainsKey(phase))
        {
            Dictionary<int, List<LogicState>> conditions = m_PhaseClickMapping[phase];
            // Click ID -1 marks the idle entry; the destination of its first rule is returned as
            // the idle animation index.
            if(conditions.ContainsKey(-1))
            {
                return conditions[-1][0].m_ActionDest;
            }
        }
        return -1;
    }

    /// <summary>
    /// Scores each rule by how many entries of state it has conditions for and satisfies. One
    /// failed key sets the score to -1 and rules the rule out. Keys in state that have no
    /// conditions, and conditions on keys absent from state, do not count.
    /// </summary>
    private LogicState GetMatchAction(List<LogicState> allactions,Dictionary<int,int> state)
    {
        int retindex = -1;
        int bestmatch = -1;
        int matchnum = 0;
        
        for (int i = 0; i < allactions.Count; ++i)
        {
            matchnum = 0;
            foreach (KeyValuePair<int, int> current in state)
            {
                if (allactions[i].m_CurrentStates.ContainsKey(current.Key))
                {
                    if (IsMeetCondition(current.Value,allactions[i].m_CurrentStates[current.Key]))
                    {
                        matchnum += 1;
                    }
                    else
                    {
                        matchnum = -1;
                        break;
                    }
                }
            }
            // The strict comparison keeps the earliest rule on a tie. A rule with no conditions
            // scores 0, so it wins only when no rule matches more keys. Example: for state {0:1,
            // 2:3}, rule A {0: ==1} scores 1, rule B {0: ==1, 2: !=5} scores 2 and rule C {0: ==2}
            // scores -1, so B is returned.
            if (matchnum > bestmatch)
            {
                bestmatch = matchnum;
                retindex = i;
            }
        }
        
        return retindex < 0 ? m_DefaultAction : allactions[retindex];
    }
    
    /// <summary>
    /// All conditions on one key must hold; an empty list passes.
    /// </summary>
    private bool IsMeetCondition(int state,List<StateCondition> condition)
    {
        int meetscore = 0;
        for (int i = 0; i < condition.Count; ++i)
        {
            meetscore = condition[i].MeetCondition(state);
            if(meetscore < 0)
            {
                return false;
            }
        }
        return true; 
    }

    private void InitStateCondition(StateBlock states, Dictionary<int, List<StateCondition>> conditions)
    {
        // Expressions that share an Index go into the same list, so several conditions on one
        // state key must all hold.
        for (int i = 0; i < states.m_States.Count; ++i)
        {
            if (!conditions.ContainsKey(states.m_States[i].Index))
            {
                conditions.Add(states.m_States[i].Index, new List<StateCondition>());
            }
            conditions[states.m_States[i].Index].Add(new StateCondition(states.m_States[i]));
        }
    }
}
