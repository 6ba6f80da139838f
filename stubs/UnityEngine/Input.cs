// Stand-in for Unity's Input and Touch (engine): the touches the player feeds with Input.SetTouches.
using System;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Touch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase)
		{
			this.fingerId = fingerId;
			this.position = position;
			this.deltaPosition = deltaPosition;
			this.phase = phase;
		}

		public int fingerId { get; }

		public Vector2 position { get; }

		public Vector2 deltaPosition { get; }

		public TouchPhase phase { get; }
	}

	public static class Input
	{
		static Touch[] current = new Touch[0];

		/// <summary>The touches the engine reports from now on (kept until changed; none when empty).</summary>
		public static void SetTouches(params Touch[] touches) { current = touches ?? new Touch[0]; }

		public static int touchCount { get { return current.Length; } }

		public static Touch[] touches { get { return (Touch[])current.Clone(); } }

		public static Touch GetTouch(int index) { return current[index]; }
	}
}
