// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour (coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObject0;
		public GameObject gameObject => gameObject0;
		public Transform transform => gameObject0?.transform;
		public override string name { get => gameObject0?.name; set => gameObject0.name = value; }
		public string tag { get => gameObject0.tag; set => gameObject0.tag = value; }

		public T GetComponent<T>() => gameObject0.GetComponent<T>();
		public Component GetComponent(Type type) => gameObject0.GetComponent(type);
		public T[] GetComponents<T>() => gameObject0.GetComponents<T>();
		public T GetComponentInChildren<T>() => gameObject0.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => gameObject0.GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject0.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => gameObject0.GetComponentInParent<T>();
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject0.SendMessage(methodName, value, options);
	}

	public class Behaviour : Component
	{
		internal bool enabled0 = true;
		public bool enabled
		{
			get => enabled0;
			set { if (enabled0 == value) return; enabled0 = value; if (this is MonoBehaviour && gameObject0 != null) Host.RefreshComponent(this); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, isOn;

		public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Host.FindMethod(GetType(), methodName, value != null ? 1 : 0) ?? Host.FindMethod(GetType(), methodName, 1 - (value != null ? 1 : 0));
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
			return Host.StartCoroutine(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) => Host.StopCoroutines(this, c => c.methodName == methodName);
		public void StopCoroutine(IEnumerator routine) => Host.StopCoroutines(this, c => c.routine == routine);
		public void StopCoroutine(Coroutine routine) => Host.StopCoroutines(this, c => c == routine);

		public void Invoke(string methodName, float time) => Host.AddInvoke(this, methodName, time, -1);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Host.AddInvoke(this, methodName, time, repeatRate);

	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; } = true;
		/// <summary>
		/// Progress is only ever 0 or 1 in this stub, unlike Unity, where it also takes values in
		/// between while the operation runs.
		/// </summary>
		public float progress => isDone ? 1f : 0f;
	}

	// StartCoroutine が返すハンドル。Host がフレームごとに進める
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal readonly System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
		internal object wait;        // null: 次フレーム
		internal int readyFrame;
		internal double resumeAt;
		internal bool done;
	}
}
