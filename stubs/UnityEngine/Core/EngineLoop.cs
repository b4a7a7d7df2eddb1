// Stand-in for Unity's player loop: EngineLoop.RunFrame runs one frame (time, Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, end of frame, Destroy); Time and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class EngineLoop
	{
		/// <summary>Game time added by each frame, before Time.timeScale.</summary>
		public const float FrameStep = 1f / 30f;

		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static readonly List<PendingInvoke> s_invokes = new List<PendingInvoke>();
		static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
		internal static readonly List<Action> s_endOfFrameActions = new List<Action>();
		internal static bool s_inEndOfFrame;

		internal class PendingInvoke
		{
			public MonoBehaviour owner;
			public string method;
			public float due;
		}

		/// <summary>Runs one frame the way Unity's player loop does.</summary>
		public static void RunFrame()
		{
			// Every frame advances the clock by the fixed FrameStep, scaled by timeScale, so a run
			// repeats exactly; in Unity, deltaTime comes from the real time the last frame took.
			Time.Advance(FrameStep);

			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (!mb.m_started && Runs(mb))
				{
					mb.CallStart();
				}
			}

			int fixedSteps = 0;
			// Catch-up stops after 10 fixed steps in one frame; Unity limits catch-up through
			// Time.maximumDeltaTime instead of a step count.
			while (Time.fixedDeltaTime > 0f && Time.s_fixedTime + Time.fixedDeltaTime <= Time.time && fixedSteps++ < 10)
			{
				Time.s_fixedTime += Time.fixedDeltaTime;
				Time.s_inFixed = true;
				Call("FixedUpdate");
				Time.s_inFixed = false;
			}

			Call("Update");

			foreach (PendingInvoke inv in s_invokes.ToArray())
			{
				if (inv.due <= Time.time && s_invokes.Remove(inv) && !Object.IsNull(inv.owner))
				{
					if (!inv.owner.CallLifecycle(inv.method))
					{
						Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
					}
				}
			}

			ResumeCoroutines(Coroutine.Wait.Frame);

			Call("LateUpdate");

			s_inEndOfFrame = true;
			ResumeCoroutines(Coroutine.Wait.EndOfFrame);
			s_inEndOfFrame = false;

			foreach (var pair in s_destroys.ToArray())
			{
				if (pair.Value <= Time.time)
				{
					s_destroys.Remove(pair);
					Object.DestroyNow(pair.Key);
				}
			}
			foreach (Action action in s_endOfFrameActions.ToArray())
			{
				s_endOfFrameActions.Remove(action);
				action();
			}
			s_behaviours.RemoveAll(mb => mb.m_destroyed);
			s_coroutines.RemoveAll(c => c.m_done);
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.m_destroyed && mb.enabled && mb.gameObject.Live;
		}

		static void Call(string method)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_started && Runs(mb))
				{
					mb.CallLifecycle(method);
				}
			}
		}

		static void ResumeCoroutines(Coroutine.Wait phase)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (!c.m_done && c.Ready(phase))
				{
					c.Step();
				}
			}
		}

		/// <summary>Destroys every object, clears the scene and pending work, and resets Time, PlayerPrefs and Resources (for tests).</summary>
		public static void Reset()
		{
			// newest first, so that what an OnDisable asks for is still there; what the teardown itself makes goes too
			for (int pass = 0; pass < 8 && GameObject.s_scene.Count > 0; pass++)
			{
				foreach (GameObject go in GameObject.s_scene.AsEnumerable().Reverse().ToArray())
				{
					if (go.transform.parent == null)
					{
						Object.DestroyNow(go);
					}
				}
			}
			GameObject.s_scene.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroys.Clear();
			s_endOfFrameActions.Clear();
			Time.ResetClock();
			PlayerPrefs.DeleteAll();
			Resources.Folder = null;
			Resources.ClearCache();
			SceneManagement.SceneManager.ResetScenes();
		}

		/// <summary>Sends OnApplicationPause(paused) to every running MonoBehaviour, as the player does when the app goes to the background and back.</summary>
		public static void Pause(bool paused)
		{
			Broadcast("OnApplicationPause", paused);
		}

		/// <summary>Sends OnApplicationQuit to every running MonoBehaviour.</summary>
		public static void Quit()
		{
			Broadcast("OnApplicationQuit", null);
		}

		static void Broadcast(string method, object value)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (Runs(mb))
				{
					mb.CallMessage(method, value);
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_coroutines)
			{
				if (c.m_owner == owner && (match == null || match(c)))
				{
					c.m_done = true;
				}
			}
		}

		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			s_invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
		}
	}

	public static class Time
	{
		static float s_time, s_unscaledTime, s_deltaTime, s_unscaledDeltaTime;
		internal static float s_fixedTime;
		internal static bool s_inFixed;
		static int s_frameCount;

		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;

		public static float time
		{
			get { return s_inFixed ? s_fixedTime : s_time; }
		}

		public static float deltaTime
		{
			get { return s_inFixed ? fixedDeltaTime : s_deltaTime; }
		}

		public static float unscaledTime
		{
			get { return s_unscaledTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return s_unscaledDeltaTime; }
		}

		// The frame clock, not the wall clock, so that runs repeat exactly.
		public static float realtimeSinceStartup
		{
			get { return s_unscaledTime; }
		}

		public static int frameCount
		{
			get { return s_frameCount; }
		}

		internal static void Advance(float step)
		{
			s_frameCount++;
			s_unscaledDeltaTime = step;
			s_unscaledTime += step;
			s_deltaTime = step * timeScale;
			s_time += s_deltaTime;
		}

		internal static void ResetClock()
		{
			s_time = s_unscaledTime = s_deltaTime = s_unscaledDeltaTime = s_fixedTime = 0f;
			s_frameCount = 0;
			s_inFixed = false;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}

	public class YieldInstruction
	{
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

		public virtual void Reset()
		{
		}
	}


	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// An operation starts out finished here, so isDone is true and progress reads 1 at once;
		/// in Unity, isDone turns true only once the operation's work has completed over later
		/// frames.
		/// </summary>
		internal bool m_isDone = true;
		internal float m_progress;

		public virtual bool isDone
		{
			get { return m_isDone; }
		}

		public virtual float progress
		{
			get { return m_isDone ? 1f : m_progress; }
		}

		/// <summary>
		/// In Unity, setting this to false holds a scene load at progress 0.9 until it is set back
		/// to true; this property on its own only stores the value.
		/// </summary>
		public bool allowSceneActivation { get; set; } = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait
		{
			Frame,
			EndOfFrame,
		}

		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_root;
		internal readonly string m_methodName;
		internal bool m_done;
		readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		Wait m_phase;
		int m_readyFrame;
		float m_wakeTime;
		object m_waitOn;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_owner = owner;
			m_root = routine;
			m_methodName = methodName;
			m_stack.Push(routine);
		}

		internal bool Ready(Wait phase)
		{
			if (Object.IsNull(m_owner) || !m_owner.gameObject.activeInHierarchy)
			{
				m_done = true;
				return false;
			}
			if (phase != m_phase || Time.frameCount < m_readyFrame || Time.time < m_wakeTime)
			{
				return false;
			}
			if (m_waitOn is Coroutine c)
			{
				return c.m_done;
			}
			if (m_waitOn is CustomYieldInstruction y)
			{
				return !y.keepWaiting;
			}
			if (m_waitOn is AsyncOperation op)
			{
				return op.isDone;
			}
			return true;
		}

		internal void Step()
		{
			while (!m_done)
			{
				if (m_stack.Count == 0)
				{
					m_done = true;
					return;
				}
				IEnumerator top = m_stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					m_done = true;
					return;
				}
				if (!moved)
				{
					m_stack.Pop();
					continue;
				}
				object y = top.Current;
				m_waitOn = null;
				m_wakeTime = 0f;
				m_phase = Wait.Frame;
				m_readyFrame = Time.frameCount + 1;
				if (y is WaitForSeconds ws)
				{
					m_wakeTime = Time.time + ws.m_Seconds;
				}
				else if (y is WaitForEndOfFrame)
				{
					m_phase = Wait.EndOfFrame;
					m_readyFrame = EngineLoop.s_inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
				}
				else if (y is Coroutine || y is CustomYieldInstruction || y is AsyncOperation)
				{
					m_waitOn = y;
				}
				else if (y is IEnumerator nested)
				{
					m_stack.Push(nested);
					continue;
				}
				return;
			}
		}
	}
}
