// Stand-in for Unity's built-in components (engine): AudioSource, Animation, Collider, BoxCollider, Camera.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		float startedAt = float.NegativeInfinity;

		public AudioClip clip { get; set; }

		public float volume { get; set; } = 1f;

		public float pitch { get; set; } = 1f;

		public bool loop { get; set; }

		/// <summary>True while the clip plays: for its length in game time, or until stopped when looping.</summary>
		public bool isPlaying
		{
			get { return clip != null && (loop ? startedAt > float.NegativeInfinity : Time.time < startedAt + clip.length); }
		}

		public void Play() { startedAt = Time.time; }

		public void Stop() { startedAt = float.NegativeInfinity; }
	}

	public class Animation : Behaviour
	{
		/// <summary>The clip last played.</summary>
		public string clipName { get; private set; }

		public bool Play(string animation)
		{
			clipName = animation;
			return true;
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }

		public Vector3 size { get; set; } = Vector3.one;
	}

	public class Camera : Behaviour { }
}
