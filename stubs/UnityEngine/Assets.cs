// Stands in for Unity's engine (Texture2D, Material, AnimationClip, AnimationState, Animation,
// ParticleSystem): the plainest working stand-in. The art is missing: textures are blank and a clip
// has no keys, so it lasts 0 s and a played clip ends at once.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture2D : Object
    {
    }

    public class Material : Object
    {
        public Vector2 mainTextureOffset { get; set; }
    }

    public class AnimationClip : Object
    {
        /// <summary>
        /// A blank clip has no keys, so it is 0 s long.
        /// </summary>
        public float length
        {
            get { return 0f; }
        }
    }

    public sealed class AnimationState
    {
        internal float time;
        internal bool playing;

        internal AnimationState(AnimationClip clip)
        {
            this.clip = clip;
        }

        public AnimationClip clip { get; private set; }

        public float length
        {
            get { return clip.length; }
        }
    }

    public sealed class Animation : Behaviour
    {
        [SerializeField] private AnimationClip defaultClip;
        private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationClip clip
        {
            get { return defaultClip; }
            set { defaultClip = value; }
        }

        public bool isPlaying
        {
            get
            {
                foreach (var state in states.Values)
                {
                    if (state.playing)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The state of the clip with that name; any name has one, a blank clip (the default clip
        /// when it has that name).
        /// </summary>
        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!states.TryGetValue(name, out state))
                {
                    var stateClip = defaultClip != null && defaultClip.name == name ? defaultClip : new AnimationClip { name = name };
                    state = new AnimationState(stateClip);
                    states[name] = state;
                }
                return state;
            }
        }

        public bool Play()
        {
            return defaultClip != null && Play(defaultClip.name ?? string.Empty);
        }

        public bool Play(string animation)
        {
            Stop();
            var state = this[animation];
            state.playing = state.length > 0f;
            return true;
        }

        public void Stop()
        {
            foreach (var state in states.Values)
            {
                state.playing = false;
                state.time = 0f;
            }
        }

        private void Update()
        {
            foreach (var state in states.Values)
            {
                if (!state.playing)
                    continue;
                state.time += Time.deltaTime;
                state.playing = state.time < state.length;
            }
        }
    }

    public sealed class ParticleSystem : Component
    {
        private bool playing;

        public ParticleSystem()
        {
            enableEmission = true;
        }

        public bool enableEmission { get; set; }

        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play(bool withChildren = true)
        {
            foreach (var system in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this })
                system.playing = true;
        }

        public void Stop(bool withChildren = true)
        {
            foreach (var system in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this })
                system.playing = false;
        }
    }
}
