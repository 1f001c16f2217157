// Stand-in for Unity's Timeline (UnityEngine.Timeline): plain types for the project's Cinemachine track.
// Nothing plays a timeline here.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public class TimelineAsset : PlayableAsset
    {
        public enum MediaType { Animation = 0, Audio = 1, Texture = 2, Video = 3, Script = 4, Hybrid = 5, Group = 6 }

        /// <summary>
        /// Returns Playable.Null, unlike Unity, where a timeline builds a playable that drives its
        /// tracks.
        /// </summary>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => Playable.Null;
    }

    [Serializable]
    public class TimelineClip
    {
        public Object asset { get; set; }
        public string displayName { get; set; } = "";
        public double start { get; set; }
        public double duration { get; set; }
        public double end => start + duration;
        public TrackAsset parentTrack { get; set; }
    }

    public abstract class TrackAsset : PlayableAsset
    {
        [SerializeField] List<TimelineClip> m_Clips = new List<TimelineClip>();

        public IEnumerable<TimelineClip> GetClips() => m_Clips;

        public TimelineClip CreateClip<T>() where T : ScriptableObject, new()
        {
            var clip = new TimelineClip { asset = ScriptableObject.CreateInstance<T>(), parentTrack = this, displayName = typeof(T).Name };
            m_Clips.Add(clip);
            return clip;
        }

        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount) => Playable.Create(graph, inputCount);
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => Playable.Null;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        public Color color { get; }
        public TrackColorAttribute(float r, float g, float b) { color = new Color(r, g, b); }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public readonly Type inspectedType;
        public TrackClipTypeAttribute(Type clipClass) { inspectedType = clipClass; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackBindingTypeAttribute : Attribute
    {
        public readonly Type type;
        public TrackBindingTypeAttribute(Type type) { this.type = type; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackMediaTypeAttribute : Attribute
    {
        public readonly TimelineAsset.MediaType m_MediaType;
        public TrackMediaTypeAttribute(TimelineAsset.MediaType mediaType) { m_MediaType = mediaType; }
    }
}
