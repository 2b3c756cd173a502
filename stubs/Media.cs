// Stand-in for Unity's animation, rendering, sound, UI and scene loading (UnityEngine and its
// .Audio, .UI and .SceneManagement): each change a player would see or hear is printed. Not Unity:
// only what the game calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class ScriptableObject : Object { }

    public class Renderer : Behaviour { }

    public class Animator : Behaviour
    {
        /// <summary>Set by the host: the method an animation event sends once a trigger's clip plays.</summary>
        public Dictionary<string, string> events = new Dictionary<string, string>();
        Dictionary<string, int> triggers = new Dictionary<string, int>();

        public void SetBool(string name, bool value) => Host.Log($"{gameObject.name} {name} = {value}");

        public void SetTrigger(string name)
        {
            triggers[name] = Host.frame;
            Host.Log($"{gameObject.name} trigger {name}");
        }

        public void ResetTrigger(string name) => triggers.Remove(name);

        /// <summary>A trigger still set a frame later is consumed.</summary>
        internal void Advance()
        {
            foreach (var t in triggers.Where(t => t.Value < Host.frame).ToList())
            {
                triggers.Remove(t.Key);
                if (events.TryGetValue(t.Key, out var method)) gameObject.SendMessage(method);
            }
        }

        internal override Component Copy()
        {
            var copy = (Animator)base.Copy();
            copy.triggers = new Dictionary<string, int>();
            return copy;
        }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
        public bool loop, playOnAwake = true;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        float level = 1, started;
        bool playing;

        public float volume { get => level; set => level = Mathf.Clamp(value, 0, 1); }
        public bool isPlaying => playing && (loop || Time.time < started + (clip ? clip.length : 0));

        public void Play()
        {
            playing = true;
            started = Time.time;
            Host.played.Add(this);
        }

        public void Stop()
        {
            if (isPlaying) Host.Log($"stop {clip.name}");
            playing = false;
        }
    }

    public static class Resources
    {
        /// <summary>Reads Resources/path.wav beside the program; its length comes from the header.</summary>
        public static Object Load(string path)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".wav");
            if (!File.Exists(file)) return null;
            using var reader = new BinaryReader(File.OpenRead(file));
            reader.BaseStream.Position = 28;
            float bytesPerSecond = reader.ReadInt32();
            reader.BaseStream.Position = 40;
            return new AudioClip { name = path, length = reader.ReadInt32() / bytesPerSecond };
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        string value;

        public string text
        {
            get => value;
            set
            {
                this.value = value;
                Host.Log($"{gameObject.name}: \"{value}\"");
            }
        }
    }

    public class RawImage : Behaviour { }

    public class InputField : Behaviour { }

    public class Outline { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Within a frame the scene is replaced when the frame ends, else at once.</summary>
        public static void LoadScene(string sceneName)
        {
            if (Host.inFrame) Host.pendingScene = sceneName;
            else Host.Load(sceneName);
        }
    }
}
