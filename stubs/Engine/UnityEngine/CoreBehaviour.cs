// Stand-in of the Unity engine: MonoBehaviour, coroutines and the yield instructions.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken;
        [NonSerialized] internal bool m_Started;

        // Runs the routine at once up to its first yield; null when the object is inactive, as in Unity.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = EngineHost.FindMethod(GetType(), methodName, 0);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)m.Invoke(this, null), methodName);
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            // A null routine just gives null in this stub, unlike Unity, which throws a
            // NullReferenceException for it.
            if (routine == null || m_Destroyed)
            {
                return null;
            }
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine, methodName);
            EngineHost.s_Coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine?.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in EngineHost.s_Coroutines.ToArray())
            {
                if (c.m_Owner == this && c.m_Routine == routine)
                {
                    c.Stop();
                }
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in EngineHost.s_Coroutines.ToArray())
            {
                if (c.m_Owner == this && c.m_MethodName == methodName)
                {
                    c.Stop();
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in EngineHost.s_Coroutines.ToArray())
            {
                if (c.m_Owner == this)
                {
                    c.Stop();
                }
            }
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly string m_MethodName;
        object m_Wait;              // what the routine yielded last
        float m_ResumeTime;         // for WaitForSeconds
        int m_YieldFrame;           // a routine resumes at the earliest on the frame after it yielded
        Coroutine m_Waiter;         // the routine that yielded this one
        internal bool m_Done;
        bool m_Stopped;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_MethodName = methodName;
        }

        internal bool WaitsForEndOfFrame { get { return m_Wait is WaitForEndOfFrame; } }

        internal void Stop()
        {
            m_Stopped = true;
            EngineHost.s_Coroutines.Remove(this);
        }

        internal bool Ready()
        {
            if (m_Done || m_Stopped || m_YieldFrame >= EngineHost.s_Frame || m_Wait is WaitForEndOfFrame)
            {
                return false;
            }
            if (m_Wait is WaitForSeconds)
            {
                return Time.time >= m_ResumeTime;
            }
            if (m_Wait is CustomYieldInstruction custom)
            {
                return !custom.keepWaiting;
            }
            if (m_Wait is Coroutine child)
            {
                return child.m_Done;
            }
            if (m_Wait is AsyncOperation op)
            {
                return op.isDone;
            }
            return true;
        }

        internal void Advance()
        {
            if (m_Done || m_Stopped)
            {
                return;
            }
            bool more;
            try
            {
                more = m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                EngineHost.LogException(e);
                more = false;
            }
            if (m_Stopped)
            {
                return;
            }
            if (!more)
            {
                m_Done = true;
                EngineHost.s_Coroutines.Remove(this);
                if (m_Waiter != null && m_Waiter.m_Wait == this)
                {
                    m_Waiter.Advance();     // the waiting routine goes on at once
                }
                return;
            }
            m_Wait = m_Routine.Current;
            m_YieldFrame = EngineHost.s_Frame;
            if (m_Wait is WaitForSeconds w)
            {
                m_ResumeTime = Time.time + w.m_Seconds;
            }
            else if (m_Wait is IEnumerator nested && !(m_Wait is CustomYieldInstruction))
            {
                m_Wait = m_Owner.StartCoroutine(nested);
            }
            if (m_Wait is Coroutine child && !child.m_Done)
            {
                child.m_Waiter = this;
            }
        }
    }
}
