// Stand-in for the Unity engine: coroutines and the instructions they yield.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal string sceneName;
		internal bool additive;

		public bool isDone { get; internal set; }

		/// <summary>
		/// Stays 0 until the load is done, then jumps to 1; Unity reports up to 0.9 while
		/// activation waits.
		/// </summary>
		public float progress { get; internal set; }

		public bool allowSceneActivation { get; set; } = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		internal readonly string methodName;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingFor;
		float resumeAt;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			root = routine;
			methodName = routine.GetType().Name;
			int start = methodName.IndexOf('<'), end = methodName.IndexOf('>');
			methodName = start >= 0 && end > start ? methodName.Substring(start + 1, end - start - 1) : methodName;
			stack.Push(routine);
		}

		internal bool WaitsForEndOfFrame
		{
			get { return waitingFor is WaitForEndOfFrame; }
		}

		internal void Stop()
		{
			done = true;
			stack.Clear();
		}

		internal bool Ready()
		{
			if (waitingFor is WaitForSeconds)
			{
				return Time.time >= resumeAt - 0.0001f;
			}
			if (waitingFor is Coroutine)
			{
				return ((Coroutine)waitingFor).done;
			}
			if (waitingFor is AsyncOperation)
			{
				return ((AsyncOperation)waitingFor).isDone;
			}
			// Any other yielded value, WaitForFixedUpdate among them, resumes at the next step;
			// Unity resumes WaitForFixedUpdate only after the physics step.
			return true;
		}

		internal void Step()
		{
			waitingFor = null;
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (System.Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (done)
				{
					return;
				}
				if (!more)
				{
					stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator)
				{
					stack.Push((IEnumerator)y);
					continue;
				}
				if (y is Coroutine && ((Coroutine)y).done)
				{
					continue;
				}
				waitingFor = y;
				if (y is WaitForSeconds)
				{
					resumeAt = Time.time + ((WaitForSeconds)y).seconds;
				}
				return;
			}
			done = true;
		}
	}
}
