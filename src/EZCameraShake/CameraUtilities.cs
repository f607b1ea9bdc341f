/*
 * Static vector helpers for per-axis angle smoothing of Euler rotations and for component-wise
 * multiplication.
 */
using UnityEngine;

namespace EZCameraShake
{
	public class CameraUtilities
	{
		/// <summary>
		/// Damps each Euler axis separately with SmoothDampAngle, so wrapping past 360 takes the
		/// short way; velocity carries per-axis state between calls.
		/// </summary>
		public static Vector3 SmoothDampEuler(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime)
		{
			Vector3 result;
			result.x = Mathf.SmoothDampAngle(current.x, target.x, ref velocity.x, smoothTime);
			result.y = Mathf.SmoothDampAngle(current.y, target.y, ref velocity.y, smoothTime);
			result.z = Mathf.SmoothDampAngle(current.z, target.z, ref velocity.z, smoothTime);
			return result;
		}

		/// <summary>
		/// Component-wise product, e.g. (1,2,3) and (4,5,6) give (4,10,18); v is a struct copy, so
		/// the caller's vector is unchanged.
		/// </summary>
		public static Vector3 MultiplyVectors(Vector3 v, Vector3 w)
		{
			v.x = v.x * w.x;
			v.y = v.y * w.y;
			v.z = v.z * w.z;
			return v;
		}
	}
}
