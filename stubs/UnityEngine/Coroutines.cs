// Stand-in for Unity's coroutine types. PlayerLoop runs them: after `yield return` of
//   null or any other object -> next frame; WaitForSeconds -> once Time.time has passed;
//   an IEnumerator -> runs nested at once, the caller goes on when it ends;
//   a Coroutine -> when that one has ended;
//   a CustomYieldInstruction -> while keepWaiting is true (it is an IEnumerator: waiting = MoveNext true).
// For WWW (U2): derive it from CustomYieldInstruction with `keepWaiting => !isDone`.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	// A running coroutine: a stack of nested enumerators and what the top one waits for.
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal int m_WaitFrame;		// frame of the last yield: resumes in a later frame
		internal float m_ResumeAt;		// WaitForSeconds
		internal Coroutine m_WaitFor;	// yield return coroutine

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner; m_Routine = routine;
			m_Stack.Push(routine);
		}

		internal bool Ready
		{
			get
			{
				if (Time.frameCount <= m_WaitFrame) return false;
				if (m_WaitFor != null) return m_WaitFor.m_Done;
				return Time.time >= m_ResumeAt;
			}
		}

		// Runs until the next yield that waits, or to the end.
		internal void Step()
		{
			m_WaitFor = null; m_ResumeAt = 0f;
			while (!m_Done)
			{
				IEnumerator top = m_Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (System.Exception e) { PlayerLoop.ReportException(e); m_Done = true; return; }
				if (!moved)
				{
					m_Stack.Pop();
					if (m_Stack.Count == 0) m_Done = true;
					continue;
				}
				object y = top.Current;
				m_WaitFrame = Time.frameCount;
				if (y is IEnumerator nested) { m_Stack.Push(nested); continue; }
				if (y is WaitForSeconds w) m_ResumeAt = Time.time + w.m_Seconds;
				else if (y is Coroutine c) m_WaitFor = c;
				return;
			}
		}
	}
}
