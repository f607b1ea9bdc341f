// Stand-in for the camera-shake package's CameraShaker (no registry here serves the package): written from its caller, HandheldCameraShake, alone.
using System.Collections.Generic;
using UnityEngine;

namespace EZCameraShake
{
	/// <summary>
	/// Sits on the camera and moves it off the local pose it had at Awake by the sum of its live
	/// shakes, each weighted by its position and rotation influences.
	/// </summary>
	public class CameraShaker : MonoBehaviour
	{
		private Vector3 RestPosition;
		private Vector3 RestRotation;
		private List<CameraShakeInstance> Shakes = new List<CameraShakeInstance>();

		void Awake()
		{
			RestPosition = transform.localPosition;
			RestRotation = transform.localEulerAngles;
		}

		void Update()
		{
			Vector3 positionShake = Vector3.zero;
			Vector3 rotationShake = Vector3.zero;

			for (int i = Shakes.Count - 1; i >= 0; i--)
			{
				CameraShakeInstance shake = Shakes[i];
				Vector3 offset = shake.UpdateShake();

				if (shake.CurrentState == CameraShakeState.Inactive)
				{
					Shakes.RemoveAt(i);
					continue;
				}

				positionShake += CameraUtilities.MultiplyVectors(offset, shake.PositionInfluence);
				rotationShake += CameraUtilities.MultiplyVectors(offset, shake.RotationInfluence);
			}

			transform.localPosition = RestPosition + positionShake;
			transform.localRotation = Quaternion.Euler(RestRotation + rotationShake);
		}

		/// <summary>
		/// Starts the shake from its current state and returns it, so the caller can watch
		/// CurrentState.
		/// </summary>
		public CameraShakeInstance Shake(CameraShakeInstance shake)
		{
			Shakes.Add(shake);
			return shake;
		}
	}
}
