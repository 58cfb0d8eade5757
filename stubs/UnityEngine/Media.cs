// Stand-in for the Unity engine: audio clocks, animation clips with events, video, particles, lights and the camera.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NVorbis;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN, MPEG, OGGVORBIS, WAV }

    public sealed class AudioClip : Object
    {
        public float length => frequency <= 0 ? 0f : (float)samples / frequency;
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };

        /// <summary>Length, samples and frequency from an .ogg (NVorbis) or a .wav header; other data gives an empty clip.</summary>
        internal static AudioClip FromData(byte[] data)
        {
            if (data.Length > 44 && data[0] == 'R' && data[1] == 'I' && data[2] == 'F' && data[3] == 'F')
            {
                int channels = BitConverter.ToInt16(data, 22), frequency = BitConverter.ToInt32(data, 24), bits = BitConverter.ToInt16(data, 34);
                return Create(string.Empty, (data.Length - 44) / Math.Max(1, channels * bits / 8), channels, frequency, false);
            }
            try
            {
                using (var reader = new VorbisReader(new MemoryStream(data), true))
                    return Create(string.Empty, (int)reader.TotalSamples, reader.Channels, reader.SampleRate, false);
            }
            catch (Exception)
            {
                return Create(string.Empty, 0, 1, 44100, false);
            }
        }
    }

    /// <summary>A clock: time runs while playing and stops at the clip's end.</summary>
    public sealed class AudioSource : Behaviour, ITicking
    {
        private bool paused;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        /// <summary>Plays the clip when the object is activated (Unity's default is true; here the scene sets it where it is meant).</summary>
        public bool playOnAwake { get; set; }
        public bool isPlaying { get; private set; }
        public float time { get; set; }
        public int timeSamples => clip == null ? 0 : (int)(time * clip.frequency);

        public void Play()
        {
            if (isPlaying || paused)
                time = 0f;
            paused = false;
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = paused = false;
            time = 0f;
        }

        public void Pause()
        {
            paused = isPlaying;
            isPlaying = false;
        }

        public void UnPause()
        {
            isPlaying = paused && clip != null;
            paused = false;
        }

        void ITicking.Tick(float deltaTime)
        {
            if (!isPlaying)
                return;
            time += deltaTime * pitch;
            if (time < clip.length)
                return;
            if (loop && clip.length > 0)
                time %= clip.length;
            else
                Stop();
        }
    }

    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public sealed class AnimationClip : Object
    {
        public float length;
        public bool loop;
        public readonly List<AnimationEvent> events = new List<AnimationEvent>();

        /// <summary>A clip the host defines: a length and (time, method) events.</summary>
        public AnimationClip(string name, float length, params (float time, string method)[] events)
        {
            this.name = name;
            this.length = length;
            this.events.AddRange(events.Select(e => new AnimationEvent { time = e.time, functionName = e.method }));
        }
    }

    public sealed class AnimationState
    {
        internal AnimationClip clip;
        public string name => clip.name;
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float length => clip.length;
    }

    /// <summary>Plays one clip at a time; its events call methods on the GameObject's scripts, as Unity's animation events do.</summary>
    public sealed class Animation : Behaviour, ITicking
    {
        private readonly List<AnimationState> states = new List<AnimationState>();
        private AnimationState playing;
        private bool isAutoPlayed;

        /// <summary>Plays the default clip the first time the object runs.</summary>
        public bool playAutomatically { get; set; }

        public AnimationState this[string name] => states.FirstOrDefault(s => s.name == name);
        public bool isPlaying => playing != null;

        /// <summary>
        /// newName is not used as the state's name. The state is named after clip.name, so
        /// this[newName] finds it only when the two match, whereas Unity registers the clip under
        /// newName.
        /// </summary>
        public void AddClip(AnimationClip clip, string newName)
        {
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState { clip = clip });
        }

        /// <summary>Plays the first clip added (the default clip).</summary>
        public bool Play() => states.Count > 0 && Play(states[0].name);

        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null)
            {
                Debug.LogWarning($"The animation state {animation} could not be played because it couldn't be found!");
                return false;
            }
            playing = state;
            state.time = 0f;
            FireEvents(state, -1f, 0f);
            return true;
        }

        public void Stop() => playing = null;

        private void FireEvents(AnimationState state, float from, float to)
        {
            foreach (var e in state.clip.events.Where(e => e.time > from && e.time <= to).ToList())
            {
                bool received = false;
                foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().ToList())
                    received |= Messages.Send(behaviour, e.functionName, null);
                if (!received)
                    Debug.LogWarning($"'{gameObject.name}' AnimationEvent '{e.functionName}' has no receiver!");
            }
        }

        void ITicking.Tick(float deltaTime)
        {
            if (playAutomatically && !isAutoPlayed)
            {
                isAutoPlayed = true;
                Play();
            }
            var state = playing;
            if (state == null || !enabled)
                return;
            float from = state.time;
            state.time += deltaTime * state.speed;
            FireEvents(state, from, Math.Min(state.time, state.length));
            if (playing != state || state.time < state.length)
                return;
            if (state.clip.loop && state.length > 0)
            {
                state.time %= state.length;
                FireEvents(state, -1f, state.time);
            }
            else
                playing = null;
        }
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Only sets a flag: nothing is emitted or simulated, unlike Unity's particle system.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
        public void Stop() => isPlaying = false;
    }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Takes the first enabled camera on any active object, whereas Unity's Camera.main skips
        /// cameras not tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.objects.Where(o => o.scene != null && o.activeInHierarchy)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        /// <summary>
        /// Returns the input unchanged, where Unity maps screen pixels through the camera's
        /// projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }
}

namespace UnityEngine.Audio
{
    public sealed class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value)
        {
            // Accepts any name and always returns true, whereas Unity returns false when the mixer
            // exposes no parameter of that name.
            values[name] = value;
            return true;
        }
    }
}

namespace UnityEngine.Video
{
    /// <summary>Remembers its url and state; an existing file is "prepared" on the next frame.</summary>
    public sealed class VideoPlayer : Behaviour, ITicking
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler prepareCompleted;

        private bool preparing;
        public string url { get; set; }
        public double time { get; set; }
        public bool isPlaying { get; private set; }

        public void Prepare() => preparing = true;

        /// <summary>
        /// Starts at once with no decoding, whereas in Unity calling Play on an unprepared player
        /// prepares it first.
        /// </summary>
        public void Play() => isPlaying = !string.IsNullOrEmpty(url);
        public void Pause() => isPlaying = false;

        void ITicking.Tick(float deltaTime)
        {
            if (preparing)
            {
                preparing = false;
                // A missing file only leaves prepareCompleted unraised, whereas Unity's player
                // reports the failure through errorReceived.
                if (!string.IsNullOrEmpty(url) && File.Exists(url))
                    prepareCompleted?.Invoke(this);
            }
            if (isPlaying)
                time += deltaTime;
        }
    }
}
