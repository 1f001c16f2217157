/*
 * Quaternion helpers for camera orientation. SlerpWithReferenceUp blends two rotations relative to
 * a frame levelled about a given up. GetCameraRotationToTarget splits the turn from an
 * orientation's forward to a direction into pitch and heading. ApplyCameraRotation builds a
 * rotation from such a pair.
 */
using UnityEngine;

namespace Cinemachine.Utility
{
    public static class UnityQuaternionExtensions
    {
        /// <summary>
        /// Both rotations are expressed in a frame built from A's forward flattened against up.
        /// Their Euler angles are blended with LerpAngle, which takes the shorter way around 360
        /// degrees, and the frame is applied again. If either forward lies almost along up, the
        /// flattened vector vanishes and no frame can be built, so a plain Slerp is used instead.
        /// </summary>
        public static Quaternion SlerpWithReferenceUp(
            Quaternion qA, Quaternion qB, float t, Vector3 up)
        {
            Vector3 fA = (qA * Vector3.forward).ProjectOntoPlane(up);
            Vector3 fB = (qB * Vector3.forward).ProjectOntoPlane(up);
            if (fA.AlmostZero() || fB.AlmostZero())
                return Quaternion.Slerp(qA, qB, t); // Sometimes projection just kills us
            
            Quaternion dA = Quaternion.LookRotation(fA, up);
            Quaternion rA = Quaternion.Inverse(dA) * qA;
            Quaternion rB = Quaternion.Inverse(dA) * qB;
            
            Vector3 rAe = rA.eulerAngles;
            Vector3 rBe = rB.eulerAngles;
            return dA * Quaternion.Euler(
                    Mathf.LerpAngle(rAe.x, rBe.x, t),
                    Mathf.LerpAngle(rAe.y, rBe.y, t),
                    Mathf.LerpAngle(rAe.z, rBe.z, t));
        }

        /// <summary>Normalized quaternion.  Use when normalization is uncertain.</summary>
        /// <param name="q">The quaternion to normalize.</param>
        /// <returns>The normalized version of the quaternion.</returns>
        public static Quaternion Normalized(this Quaternion q)
        {
            Vector4 r = new Vector4(q.x, q.y, q.z, q.w).normalized;
            return new Quaternion(r.x, r.y, r.z, r.w);
        }

        /// <summary>
        /// Get the pitch and heading needed to rotate the look dir to the target dir.  
        /// The two are assumed to be in the local space of the orientation quaternion.
        /// </summary>
        /// <param name="orient">The orientation of the coordinate space</param>
        /// <param name="lookAtDir">The current camera direction in world space(ie un-oriented)</param>
        /// <param name="worldUp">The current WS Up vector (ie un-oriented)</param>
        /// <returns>The rotation (pitch, heading) needed to rotate look dir to target dir</returns>
        public static Vector2 GetCameraRotationToTarget(
            this Quaternion orient, Vector3 lookAtDir, Vector3 worldUp)
        {
            // A zero direction has no heading or pitch, so (0, 0) is returned.
            if (lookAtDir.AlmostZero())
                return Vector2.zero;

            Quaternion toLocal = Quaternion.Inverse(orient);
            Vector3 localUp = toLocal * worldUp;
            lookAtDir = toLocal * lookAtDir;
            
            // Get the heading first
            float heading = 0;
            var flat = lookAtDir.ProjectOntoPlane(localUp);
            if (!flat.AlmostZero())
            {
                // Heading is the signed angle about local up from the flattened local forward to
                // the flattened direction. If forward itself lies along up, the projection of down
                // or up stands in as the reference.
                Vector3 cameraPlaneNormalDir = Vector3.forward.ProjectOntoPlane(localUp);
                if (cameraPlaneNormalDir.AlmostZero())
                {
                    if (Vector3.Dot(Vector3.forward, localUp) > 0)
                        cameraPlaneNormalDir = Vector3.down.ProjectOntoPlane(localUp);
                    else
                        cameraPlaneNormalDir = Vector3.up.ProjectOntoPlane(localUp);
                }
                heading = cameraPlaneNormalDir.SignedAngle(flat, localUp);
            }

            // Get pitch
            Quaternion qHeading = Quaternion.AngleAxis(heading, localUp);
            // Pitch is measured about the right axis after the heading turn. For example, with
            // identity orient, up (0,1,0) and direction (0,1,1), the direction flattens to
            // (0,0,1), so heading is 0 and only the 45-degree tilt is left as pitch.
            float pitch = (qHeading * Vector3.forward).SignedAngle(lookAtDir, qHeading * Vector3.right);
            return new Vector2(pitch, heading);
        }
        
        /// <summary>
        /// Apply a camera rotation to an orientation:
        /// the pitch is applied locally, the heading around world up.
        /// </summary>
        /// <param name="orient">The base orientation</param>
        /// <param name="rot">The rotation in Euler degrees (pitch, heading)</param>
        /// <param name="worldUp">World up - the heading will be rotated using this value</param>
        /// <returns>The resulting orientation</returns>
        public static Quaternion ApplyCameraRotation(
            this Quaternion orient, Vector2 rot, Vector3 worldUp)
        {
            // Pitch about local right applies first, then orient, then heading about worldUp in
            // world space. For example, rot (10, 30) pitches 10 degrees locally and then turns 30
            // degrees about worldUp.
            Quaternion localPitch = Quaternion.AngleAxis(rot.x, Vector3.right);
            return Quaternion.AngleAxis(rot.y, worldUp) * orient * localPitch;
        }
    }
}
