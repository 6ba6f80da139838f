// Stand-in for how native plugins and the SQLite kit answer the game: their callbacks reach Unity's main loop on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class CallbackQueue : MonoBehaviour
{
	static CallbackQueue current;
	readonly Queue<Action> queue = new Queue<Action>();

	/// <summary>Runs the action in a later frame's Update. Engine.Reset destroys the queue with what it holds.</summary>
	public static void Post(Action action)
	{
		if (current == null)
		{
			GameObject go = new GameObject("CallbackQueue");
			DontDestroyOnLoad(go);
			current = go.AddComponent<CallbackQueue>();
		}
		current.queue.Enqueue(action);
	}

	void Update()
	{
		// What a callback posts waits for the next frame.
		for (int n = queue.Count; n > 0; n--)
		{
			queue.Dequeue()();
		}
	}
}
