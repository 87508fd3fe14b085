// Stand-in for the Unity engine: AudioSource, AudioClip, AudioSettings, Audio.AudioMixerGroup (no sound; a playing source runs on the real clock until its clip ends).
using System;

namespace UnityEngine
{
	public enum AudioClipLoadType { DecompressOnLoad, CompressedInMemory, Streaming }
	public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

	public static class AudioSettings
	{
		public static int outputSampleRate { get { return 44100; } }
	}

	public sealed class AudioClip : Object
	{
		public int samples { get; private set; }
		public int frequency { get; private set; } = AudioSettings.outputSampleRate;
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
		public AudioClipLoadType loadType { get; private set; }
		public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, frequency = frequency, loadType = stream ? AudioClipLoadType.Streaming : AudioClipLoadType.DecompressOnLoad };
		}
	}

	public sealed class AudioSource : Behaviour
	{
		bool playing, paused;
		float offset;        // position (seconds) while not running
		double startedAt;    // realtime at which position 'offset' was left running
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public int priority { get; set; } = 128;
		public bool playOnAwake { get; set; } = true;
		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

		// the frame's clock: a source ends between frames (a blank clip's the frame after it began), as the sound
		// players' once-a-frame bookkeeping expects
		static double Now { get { return Time.frameRealtime; } }
		bool Running { get { return playing && !paused; } }
		float Position { get { return Running ? offset + (float)(Now - startedAt) : offset; } }
		void CheckEnd() { if (Running && (clip == null || Position > clip.length)) { playing = false; offset = 0; } }

		public bool isPlaying { get { CheckEnd(); return Running; } }
		public float time
		{
			get { CheckEnd(); return Position; }
			set { offset = Math.Max(0f, value); startedAt = Now; }
		}
		public int timeSamples
		{
			get { return clip == null ? 0 : (int)(time * clip.frequency); }
			set { if (clip != null) time = (float)value / clip.frequency; }
		}
		public void Play()
		{
			if (clip == null) return;
			if (!Running && offset >= clip.length) offset = 0;
			playing = true; paused = false; startedAt = Now;
		}
		public void Stop() { playing = paused = false; offset = 0; }
		public void Pause() { if (!Running) return; offset = Position; paused = true; }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object { }
}
