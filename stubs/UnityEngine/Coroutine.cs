// Part of the engine stand-in (UnityEngine is not rebuilt here): coroutines, stepped once a frame
// by the player loop; a step waits on null (one frame), WaitForSeconds, a WWW until it is done,
// or a nested coroutine / IEnumerator until it ends.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingOn;
		float resumeAt;
		int lastFrame = -1;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal bool Runs(IEnumerator routine) { return stack.Contains(routine); }

		bool Waiting()
		{
			if (waitingOn is WaitForSeconds)
				return Time.time < resumeAt;
			if (waitingOn is WWW www)
				return !www.isDone;
			if (waitingOn is Coroutine co)
				return !co.done;
			return false;
		}

		// Runs the routine up to its next yield, unless what it waits on is not over yet.
		internal void Step()
		{
			if (done || lastFrame == Time.frameCount || Waiting())
				return;
			lastFrame = Time.frameCount;
			waitingOn = null;
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more = false;
				if (!PlayerLoop.Guard(() => more = top.MoveNext()))
					break;
				if (done)
					return;
				if (!more)
				{
					stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				waitingOn = current;
				if (current is WaitForSeconds wait)
					resumeAt = Time.time + wait.seconds;
				return;
			}
			done = true;
			owner.coroutines.Remove(this);
		}
	}
}
