// Part of the stand-in for the Unity engine: legacy Animation as named clips with lengths (nothing moves).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        private Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        private string defaultClip;
        private string current;
        private float startTime;

        // Host side: declares a clip. A clip stops after its length.
        public void AddClip(string name, float length)
        {
            states[name] = new AnimationState { name = name, length = length };
            if (defaultClip == null)
                defaultClip = name;
        }

        // The clip playing now, or null.
        public string playing
        {
            get
            {
                if (current != null)
                {
                    AnimationState state = this[current];
                    if (Time.time - startTime >= state.length)
                        current = null;
                }
                return current;
            }
        }

        public bool isPlaying => playing != null;

        // A name never added gives a blank state of length 1.
        public AnimationState this[string name]
        {
            get
            {
                // Unity's indexer returns null for such a name instead of a blank state.
                return name != null && states.TryGetValue(name, out AnimationState state)
                    ? state
                    : new AnimationState { name = name, length = 1f };
            }
        }

        public void Play()
        {
            if (defaultClip != null)
                Play(defaultClip);
        }

        public void Play(string name)
        {
            current = name;
            startTime = Time.time;
        }

        // Keeps a clip that is already playing going.
        public void CrossFade(string name)
        {
            if (playing != name)
                Play(name);
        }

        public void CrossFade(string name, float fadeLength)
        {
            CrossFade(name);
        }

        public void Stop()
        {
            current = null;
        }

        public void Stop(string name)
        {
            if (current == name)
                current = null;
        }

        internal override void OnCloned(Component original)
        {
            states = new Dictionary<string, AnimationState>();
            foreach (var pair in ((Animation)original).states)
                states[pair.Key] = new AnimationState { name = pair.Value.name, length = pair.Value.length };
        }
    }

    public class AnimationState
    {
        public string name;
        public float length;
    }
}
