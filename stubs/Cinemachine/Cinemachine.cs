// Stand-in for the Cinemachine package: plain virtual camera components (Priority, Follow, LookAt),
// the brain, the timeline shot/mixer used by src/Cinemachine/Timeline, and the vector helpers
// (Cinemachine.Utility.UnityVectorExtensions) used by src/Cinemachine/Utility. No camera is driven.
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Cinemachine
{
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        [SerializeField] int m_Priority = 10;

        public int Priority { get => m_Priority; set => m_Priority = value; }
        public string Name => name;
        public abstract Transform Follow { get; set; }
        public abstract Transform LookAt { get; set; }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public Transform m_Follow;
        public Transform m_LookAt;

        public override Transform Follow { get => m_Follow; set => m_Follow = value; }
        public override Transform LookAt { get => m_LookAt; set => m_LookAt = value; }
    }

    public class CinemachineBrain : MonoBehaviour
    {
    }
}

namespace Cinemachine.Timeline
{
    public sealed class CinemachineShot : PlayableAsset
    {
        public ExposedReference<CinemachineVirtualCameraBase> VirtualCamera;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => Playable.Null;
    }

    public sealed class CinemachineMixer : PlayableBehaviour { }
}

namespace Cinemachine.Utility
{
    public static class UnityVectorExtensions
    {
        public const float Epsilon = 0.0001f;

        public static bool AlmostZero(this Vector3 v) => v.sqrMagnitude < Epsilon * Epsilon;

        // The vector minus its component along planeNormal.
        public static Vector3 ProjectOntoPlane(this Vector3 vector, Vector3 planeNormal) =>
            vector - Vector3.Dot(vector, planeNormal) * planeNormal;

        // Angle in degrees from v1 to v2, positive when the turn is clockwise about up (left-handed).
        public static float SignedAngle(this Vector3 v1, Vector3 v2, Vector3 up)
        {
            float angle = Vector3.Angle(v1, v2);
            if (Mathf.Sign(Vector3.Dot(up, Vector3.Cross(v1, v2))) < 0f) angle = -angle;
            return angle;
        }
    }
}
