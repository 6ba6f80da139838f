// Stand-in for Unity's coroutines (engine): Coroutine, WaitForSeconds, WaitForEndOfFrame, AsyncOperation, stepped by Engine.Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal static readonly List<Coroutine> all = new List<Coroutine>();

		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		readonly MonoBehaviour owner;
		object waitFor;
		int yieldFrame;
		float until;
		internal bool done;
		internal IEnumerator Routine { get; }
		internal string MethodName { get; }

		Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			Routine = routine;
			MethodName = methodName;
			stack.Push(routine);
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				return null;
			}
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(owner, routine, methodName);
			all.Add(c);
			c.Step();
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in all.Where(c => c.owner == (object)owner && which(c)).ToList())
			{
				c.done = true;
				all.Remove(c);
			}
		}

		/// <summary>Steps the coroutines whose wait is over; endOfFrame: those waiting for WaitForEndOfFrame.</summary>
		internal static void StepAll(bool endOfFrame)
		{
			foreach (Coroutine c in all.ToList())
			{
				if (c.owner.destroyed)
				{
					c.done = true;
				}
				if (!c.done && endOfFrame == c.waitFor is WaitForEndOfFrame && c.Ready())
				{
					c.Step();
				}
				if (c.done)
				{
					all.Remove(c);
				}
			}
		}

		bool Ready()
		{
			switch (waitFor)
			{
				case WaitForSeconds _: return Time.time >= until && Time.frameCount > yieldFrame;
				case WaitForEndOfFrame _: return true;
				case WWW www: return www.isDone;
				case Coroutine c: return c.done;
				case AsyncOperation op: return op.isDone;
				default: return Time.frameCount > yieldFrame;
			}
		}

		void Step()
		{
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					done = true;
					return;
				}
				if (!more)
				{
					stack.Pop();
					done = stack.Count == 0;
					if (done)
					{
						// whoever waits on this coroutine goes on at once
						foreach (Coroutine waiter in all.Where(c => c.waitFor == this && !c.done).ToList())
						{
							waiter.Step();
						}
					}
					continue;
				}
				if (top.Current is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				waitFor = top.Current;
				yieldFrame = Time.frameCount;
				if (waitFor is WaitForSeconds w)
				{
					until = Time.time + w.seconds;
				}
				return;
			}
		}
	}
}
