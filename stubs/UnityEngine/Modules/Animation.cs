// Stand-in for Unity's animation, audio, particle and sprite-atlas modules: they hold the values set on them; nothing plays or is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
        private readonly Dictionary<Type, StateMachineBehaviour> _behaviours = new Dictionary<Type, StateMachineBehaviour>();

        public float speed { get; set; } = 1f;

        /// <summary>
        /// Hash is hash*31+c over the characters with wrap-around, so "ab" gives 97*31+98 = 3105;
        /// these ids need not equal the ones Unity's own hash gives.
        /// </summary>
        public static int StringToHash(string name)
        {
            var hash = 0;
            foreach (var c in name)
            {
                hash = hash * 31 + c;
            }
            return hash;
        }

        public void SetBool(string name, bool value) => _parameters[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => _parameters[id] = value;
        public void SetTrigger(int id) => _parameters[id] = true;

        /// <summary>
        /// Creates and caches a T when none is held, where Unity returns null for a behaviour that
        /// no state carries.
        /// </summary>
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            if (!_behaviours.TryGetValue(typeof(T), out var behaviour) || behaviour == null)
            {
                behaviour = ScriptableObject.CreateInstance<T>();
                _behaviours[typeof(T)] = behaviour;
            }
            return (T)behaviour;
        }
    }

    public class AudioClip : Object
    {
        private AudioClip()
        {
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        /// <summary>
        /// Without loop this is true only until Time.time passes the Play time, since no clip
        /// length exists; Unity plays on for the clip's length.
        /// </summary>
        public bool isPlaying => _playing && (loop || Time.time <= _startTime);

        private bool _playing;
        private float _startTime;

        public void Play()
        {
            _playing = clip != null;
            _startTime = Time.time;
        }

        public void Stop()
        {
            _playing = false;
        }
    }

    public sealed class ParticleSystem : Component
    {
        private const float Duration = 5f;

        public struct MinMaxCurve
        {
            public float constant;

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant };
        }

        public struct EmissionModule
        {
            internal ParticleSystem System;

            public bool enabled
            {
                get => System._emissionEnabled;
                set => System._emissionEnabled = value;
            }

            public MinMaxCurve rateOverTime
            {
                get => System._rateOverTime;
                set => System._rateOverTime = value;
            }
        }

        private bool _emissionEnabled = true;
        private MinMaxCurve _rateOverTime = 10f;
        private bool _playing;
        private float _startTime;

        /// <summary>
        /// Play lasts a fixed 5 seconds, ignoring the duration and looping settings that Unity
        /// honours.
        /// </summary>
        public bool isPlaying => _playing && Time.time < _startTime + Duration;
        public int particleCount => isPlaying && _emissionEnabled ? 1 : 0;
        public EmissionModule emission => new EmissionModule { System = this };

        public void Play(bool withChildren = true)
        {
            ForSystems(withChildren, p =>
            {
                p._playing = true;
                p._startTime = Time.time;
            });
        }

        public void Stop(bool withChildren = true)
        {
            ForSystems(withChildren, p => p._playing = false);
        }

        public void Clear(bool withChildren = true)
        {
        }

        private void ForSystems(bool withChildren, Action<ParticleSystem> action)
        {
            foreach (var p in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                action(p);
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        private AudioMixer()
        {
        }

        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return _values.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
        private AudioMixer _audioMixer;

        private AudioMixerGroup()
        {
        }

        public AudioMixer audioMixer
        {
            get
            {
                if (_audioMixer == null)
                {
                    _audioMixer = (AudioMixer)Activator.CreateInstance(typeof(AudioMixer), true);
                }
                return _audioMixer;
            }
        }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        private readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

        private SpriteAtlas()
        {
        }

        /// <summary>
        /// An unknown name gets a new cached sprite, where Unity returns null.
        /// </summary>
        public Sprite GetSprite(string name)
        {
            if (!_sprites.TryGetValue(name, out var sprite) || sprite == null)
            {
                sprite = (Sprite)Activator.CreateInstance(typeof(Sprite), true);
                sprite.name = name;
                _sprites[name] = sprite;
            }
            return sprite;
        }
    }

    public static class SpriteAtlasManager
    {
        public static event Action<string, Action<SpriteAtlas>> atlasRequested;
    }
}

namespace UnityEngine.CrashReportHandler
{
    public static class CrashReportHandler
    {
        public static void SetUserMetadata(string key, string value)
        {
        }
    }
}
