// Stand-in for Unity's Animation, Animator, AnimationClip, AnimationCurve and Keyframe.
// Clips do not animate anything; play state is recorded.
using System;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class Animation : Behaviour
    {
        string m_Playing;
        [SerializeField] AnimationClip m_Animation;

        public AnimationClip clip { get => m_Animation; set => m_Animation = value; }
        /// <summary>
        /// Nothing advances time here, so a played clip stays playing until Stop is called.
        /// </summary>
        public bool isPlaying => m_Playing != null;

        /// <summary>
        /// Always returns true, even with no clip, unlike Unity, which returns false when there is
        /// nothing to play.
        /// </summary>
        public bool Play() { m_Playing = clip != null ? clip.name : ""; return true; }
        public bool Play(string animation) { m_Playing = animation ?? ""; return true; }
        public bool IsPlaying(string name) => m_Playing == name;
        public void Stop() { m_Playing = null; }
        public void Stop(string name) { if (m_Playing == name) m_Playing = null; }
    }

    public class Animator : Behaviour
    {
        [SerializeField] float m_Speed = 1f;
        public float speed { get => m_Speed; set => m_Speed = value; }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which switches the state; the same goes for
        /// SetFloat.
        /// </summary>
        public void Play(string stateName) { }
        public void Play(string stateName, int layer) { }
        public void SetFloat(string name, float value) { }
    }

    [Serializable]
    public struct Keyframe
    {
        [SerializeField] float m_Time, m_Value, m_InTangent, m_OutTangent;

        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        { m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent; }
    }

    // Evaluates linearly between keys (tangents are ignored); before the first key and after the last
    // the end values hold; no keys gives 0.
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys = new Keyframe[0];

        public Keyframe[] keys { get => m_Keys; set => m_Keys = value ?? new Keyframe[0]; }

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public int length => keys.Length;
        public Keyframe this[int index] => keys[index];

        public float Evaluate(float time)
        {
            Keyframe[] k = keys;
            if (k == null || k.Length == 0) return 0f;
            if (time <= k[0].time) return k[0].value;
            for (int i = 1; i < k.Length; i++)
            {
                if (time <= k[i].time)
                {
                    float span = k[i].time - k[i - 1].time;
                    float t = span > 0f ? (time - k[i - 1].time) / span : 1f;
                    return k[i - 1].value + (k[i].value - k[i - 1].value) * t;
                }
            }
            return k[k.Length - 1].value;
        }
    }
}
