// Stand-in for Unity's Playables (UnityEngine.Playables): plain types for the project's Cinemachine
// timeline track, which nothing in the game plays. No graph is evaluated.
using System;

namespace UnityEngine.Playables
{
    public interface IPlayable { }
    public interface IPlayableAsset { }
    public interface IPlayableBehaviour { }

    public struct PlayableGraph
    {
        IExposedPropertyTable m_Resolver;

        public static PlayableGraph Create() => new PlayableGraph();
        public static PlayableGraph Create(string name) => new PlayableGraph();
        public IExposedPropertyTable GetResolver() => m_Resolver;
        /// <summary>
        /// Always true in this stub, even for a default or destroyed graph, unlike Unity.
        /// </summary>
        public bool IsValid() => true;
        public void Destroy() { }
    }

    public struct Playable : IPlayable
    {
        internal object m_Behaviour;
        internal int m_InputCount;

        public static Playable Null => new Playable();
        public static Playable Create(PlayableGraph graph, int inputCount = 0) => new Playable { m_InputCount = inputCount };
        /// <summary>
        /// A playable from Create has no behaviour, so it reports null here, unlike Unity.
        /// </summary>
        public bool IsNull() => m_Behaviour == null;
    }

    public struct ScriptPlayable<T> : IPlayable where T : class, IPlayableBehaviour, new()
    {
        internal T m_Behaviour;
        internal int m_InputCount;

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0) =>
            new ScriptPlayable<T> { m_Behaviour = new T(), m_InputCount = inputCount };
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0) =>
            new ScriptPlayable<T> { m_Behaviour = template ?? new T(), m_InputCount = inputCount };

        public void SetInputCount(int value) { m_InputCount = value; }

        public static implicit operator Playable(ScriptPlayable<T> p) => new Playable { m_Behaviour = p.m_Behaviour, m_InputCount = p.m_InputCount };
    }

    public abstract class PlayableBehaviour : IPlayableBehaviour
    {
    }

    public abstract class PlayableAsset : ScriptableObject, IPlayableAsset
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
        public virtual double duration => 0.0;
    }
}
