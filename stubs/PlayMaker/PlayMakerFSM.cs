// Stand-in for PlayMaker's PlayMakerFSM: runs the state graph Fsm/<Class>.fsm of the game component on the same object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
	/// <summary>A graph file: the start state, transitions by (state, event) with "*" for any state, and state actions.</summary>
	class Graph
	{
		internal string start = "";
		internal readonly Dictionary<(string, string), string> next = new Dictionary<(string, string), string>();
		internal readonly Dictionary<string, List<string[]>> actions = new Dictionary<string, List<string[]>>();
	}

	/// <summary>The running machine; kept outside the fields so that a cloned object's machine starts afresh.</summary>
	class Run
	{
		internal MonoBehaviour owner;
		internal Graph graph;
		internal string state = "";
		internal bool started, busy, off;
		internal int entry, pending;
		internal readonly Queue<(string evt, int entry)> queue = new Queue<(string, int)>();
	}

	static readonly Dictionary<string, Graph> graphs = new Dictionary<string, Graph>();
	static readonly ConditionalWeakTable<PlayMakerFSM, Run> runs = new ConditionalWeakTable<PlayMakerFSM, Run>();

	Run R { get { return runs.GetValue(this, f => new Run()); } }

	public string ActiveStateName
	{
		get
		{
			Begin();
			return R.state;
		}
	}

	public void SendEvent(string eventName)
	{
		Begin();
		Post(eventName, 0);
	}

	void Start()
	{
		Begin();
	}

	// After a deactivation the graph starts over at the next frame (or the next event or read).
	void Update()
	{
		Begin();
	}

	void OnEnable()
	{
		R.off = false;
	}

	void OnDisable()
	{
		Run r = R;
		r.off = true;
		r.started = false;
		r.entry++;
		r.queue.Clear();
	}

	/// <summary>Enters the start state unless the machine runs already, is switched off, or has no graph.</summary>
	void Begin()
	{
		Run r = R;
		if (r.started || r.off)
		{
			return;
		}
		foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
		{
			for (Type t = b.GetType(); r.graph == null && b != this && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				r.graph = Load(t.Name);
				r.owner = b;
			}
			if (r.graph != null)
			{
				r.started = true;
				Post(null, 0);
				return;
			}
		}
	}

	static Graph Load(string name)
	{
		if (!graphs.TryGetValue(name, out Graph g))
		{
			string path = Path.Combine(AppContext.BaseDirectory, "Fsm", name + ".fsm");
			if (File.Exists(path))
			{
				g = new Graph();
				foreach (string raw in File.ReadAllLines(path))
				{
					string line = raw.Split('#')[0];
					int colon = line.IndexOf(':');
					string[] w = line.Substring(colon + 1).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
					if (colon > 0 && w.Length > 0)
					{
						string state = line.Substring(0, colon).Trim();
						if (!g.actions.ContainsKey(state))
						{
							g.actions[state] = new List<string[]>();
						}
						g.actions[state].Add(w);
					}
					else if (w.Length == 2 && w[0] == "start")
					{
						g.start = w[1];
					}
					else if (w.Length >= 3)
					{
						g.next[(w[0], w[1])] = w[2];
					}
				}
			}
			graphs[name] = g;
		}
		return g;
	}

	/// <summary>Queues an event (null: enter the start state; entry: only for that entry of a state) and handles the queue unless a state is being entered.</summary>
	void Post(string evt, int entry)
	{
		Run r = R;
		if (!r.started)
		{
			return;
		}
		r.queue.Enqueue((evt, entry));
		if (r.busy)
		{
			return;
		}
		r.busy = true;
		try
		{
			while (r.queue.Count > 0)
			{
				(string e, int at) = r.queue.Dequeue();
				string to = r.graph.start;
				if (e == null || (at == 0 || at == r.entry) && (r.graph.next.TryGetValue((r.state, e), out to) || r.graph.next.TryGetValue(("*", e), out to)))
				{
					Enter(r, to);
				}
			}
		}
		finally
		{
			r.busy = false;
		}
	}

	/// <summary>Calls On<State> (or <State>, or the method of a `call` action, with its arguments) on the owner, runs the state's actions; FINISHED follows when all of them are done.</summary>
	void Enter(Run r, string state)
	{
		r.state = state;
		int id = ++r.entry;
		r.pending = 1;
		Type type = r.owner.GetType();
		r.graph.actions.TryGetValue(state, out List<string[]> actions);
		string[] call = actions?.Find(a => a[0] == "call");
		MethodInfo m = call != null ? Engine.FindMethod(type, call[1], call.Length - 2) : Engine.FindMethod(type, "On" + state, 0) ?? Engine.FindMethod(type, state, 0);
		object[] args = call == null || m == null ? null : m.GetParameters().Select((p, i) => Convert.ChangeType(call[i + 2], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
		if (m != null && Engine.Invoke(r.owner, m, args) is IEnumerator routine && id == r.entry)
		{
			r.pending++;
			r.owner.StartCoroutine(Track(r, routine, id));
		}
		if (actions != null)
		{
			foreach (string[] a in actions)
			{
				switch (a[0])
				{
					case "destroy": Destroy(gameObject); break;
					case "activate": gameObject.SetActive(true); break;
					case "deactivate": gameObject.SetActive(false); break;
					case "wait":
						r.pending++;
						StartCoroutine(Wait(r, float.Parse(a[1], CultureInfo.InvariantCulture), id));
						break;
				}
			}
		}
		Done(r, id);
	}

	IEnumerator Track(Run r, IEnumerator routine, int id)
	{
		while (routine.MoveNext())
		{
			yield return routine.Current;
		}
		Done(r, id);
	}

	IEnumerator Wait(Run r, float seconds, int id)
	{
		yield return new WaitForSeconds(seconds);
		Done(r, id);
	}

	void Done(Run r, int id)
	{
		if (id == r.entry && --r.pending == 0)
		{
			Post("FINISHED", id);
		}
	}
}
