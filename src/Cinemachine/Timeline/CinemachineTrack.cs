/*
 * A Timeline track bound to a CinemachineBrain that accepts CinemachineShot clips. When the graph
 * is built, it labels each clip with the name of its resolved virtual camera. It then returns a
 * CinemachineMixer script playable with one input per clip.
 */
using UnityEngine.Timeline;
using UnityEngine.Playables;
using UnityEngine;
using System;

namespace Cinemachine.Timeline
{
    [Serializable]
    [TrackColor(0.53f, 0.0f, 0.08f)]
    [TrackClipType(typeof(CinemachineShot))]
    [TrackBindingType(typeof(CinemachineBrain))]
    [TrackMediaType(TimelineAsset.MediaType.Script)]
    public class CinemachineTrack : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            foreach (var clip in GetClips())
            {
                CinemachineShot shot = (CinemachineShot)clip.asset;
                // The graph's resolver turns the exposed reference into the scene camera. A clip
                // whose camera does not resolve keeps its existing label.
                CinemachineVirtualCameraBase vcam = shot.VirtualCamera.Resolve(graph.GetResolver());
                if (vcam != null)
                    clip.displayName = vcam.Name;
            }
            var mixer = ScriptPlayable<CinemachineMixer>.Create(graph, 0);
            mixer.SetInputCount(inputCount);
            return mixer;
        }
    }
}
