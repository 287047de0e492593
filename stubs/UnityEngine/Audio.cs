// Stand-in for Unity's audio (engine): AudioSource, AudioClip, AudioListener. Clips are blank placeholders with a
// length; a playing source is "playing" for that much real time and prints "sound: <object name>" unless the listener is muted.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public const int Frequency = 44100;

		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		public float length { get; private set; }
		public int samples { get { return (int)(length * Frequency); } }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public class AudioSource : Behaviour
	{
		float _startedAt = -1;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		// Off by default here (Unity's default is on): the host turns it on for music.
		public bool playOnAwake { get; set; }

		public void Play()
		{
			_startedAt = Time.realtimeSinceStartup;
			if (AudioListener.volume > 0)
				Engine.Print("sound: " + gameObject.name);
		}

		public void Stop() { _startedAt = -1; }

		float Elapsed { get { return Time.realtimeSinceStartup - _startedAt; } }

		public bool isPlaying
		{
			get { return _startedAt >= 0 && clip != null && ShouldLive && (loop || Elapsed < clip.length); }
		}

		public int timeSamples
		{
			get
			{
				if (!isPlaying)
					return 0;
				int played = (int)(Elapsed * AudioClip.Frequency);
				return loop && clip.samples > 0 ? played % clip.samples : played;
			}
		}

		internal override void LiveChanged()
		{
			if (live && playOnAwake)
				Play();
			else if (!live)
				Stop();
		}
	}
}
