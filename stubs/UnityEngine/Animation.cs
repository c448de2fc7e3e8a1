// Stand-in for Unity's legacy Animation: named states (a missing clip is a 1-second blank
// placeholder), the playing state chosen by CrossFade, and its normalized time advanced each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Loop = 2,
        ClampForever = 8
    }

    public class AnimationState
    {
        internal float length = 1f;

        public float speed { get; set; } = 1f;

        public WrapMode wrapMode { get; set; }

        public float normalizedTime { get; internal set; }
    }

    public class Animation : Behaviour
    {
        [NonSerialized]
        Dictionary<string, AnimationState> states;

        [NonSerialized]
        AnimationState playing;

        public AnimationState this[string name]
        {
            get
            {
                states = states ?? new Dictionary<string, AnimationState>();
                if (!states.TryGetValue(name, out AnimationState state))
                {
                    states[name] = state = new AnimationState();
                }
                return state;
            }
        }

        /// <summary>Makes the named state the playing one, from its start unless it already plays.</summary>
        public void CrossFade(string animation, float fadeLength)
        {
            AnimationState state = this[animation];
            if (state != playing)
            {
                state.normalizedTime = 0f;
                playing = state;
            }
        }

        public void Stop()
        {
            playing = null;
            foreach (AnimationState state in states?.Values ?? (IEnumerable<AnimationState>)new AnimationState[0])
            {
                state.normalizedTime = 0f;
            }
        }

        /// <summary>Advances the playing state: Loop wraps round, other modes stop at the end.</summary>
        internal void Advance(float deltaTime)
        {
            if (playing == null || !enabled)
            {
                return;
            }
            float t = playing.normalizedTime + deltaTime * playing.speed / playing.length;
            playing.normalizedTime = playing.wrapMode == WrapMode.Loop ? t - Mathf.Floor(t) : Mathf.Clamp(t, 0f, 1f);
        }
    }
}
