// Stand-in for the camera-shake package's CameraShakeInstance (no registry here serves the package): written from its caller, HandheldCameraShake, alone.
using UnityEngine;

namespace EZCameraShake
{
	/// <summary>
	/// One shake: fades in over FadeInTime, then straight out over FadeOutTime, then is Inactive.
	/// Its offset is Perlin noise in -1..1 per axis, scaled by Magnitude and the current fade.
	/// </summary>
	public class CameraShakeInstance
	{
		/// <summary>
		/// Each axis of the offset is multiplied by these before it moves the camera: position in
		/// units, rotation in degrees.
		/// </summary>
		public Vector3 PositionInfluence = Vector3.one;
		public Vector3 RotationInfluence = Vector3.one;

		public CameraShakeState CurrentState { get; private set; }

		private float Magnitude;
		private float Roughness; // How far the noise sample moves per second: low values sway, high values jitter
		private float FadeInTime;
		private float FadeOutTime;
		private float Fade;
		private float NoiseTime;
		private Vector3 NoiseSeeds;

		public CameraShakeInstance(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
		{
			Magnitude = magnitude;
			Roughness = roughness;
			FadeInTime = fadeInTime;
			FadeOutTime = fadeOutTime;

			CurrentState = CameraShakeState.FadingIn;

			// Separate rows of the noise plane, so the axes and concurrent shakes move apart.
			NoiseSeeds = new Vector3(Random.Range(0f, 100f), Random.Range(0f, 100f), Random.Range(0f, 100f));
		}

		/// <summary>
		/// Advances the fade and the noise by one frame and returns this frame's offset. Zero once
		/// Inactive.
		/// </summary>
		public Vector3 UpdateShake()
		{
			float deltaTime = Time.deltaTime;

			if (CurrentState == CameraShakeState.FadingIn)
			{
				Fade = FadeInTime > 0 ? Fade + deltaTime / FadeInTime : 1f;

				if (Fade >= 1f)
				{
					Fade = 1f;
					CurrentState = CameraShakeState.FadingOut;
				}
			}
			else if (CurrentState == CameraShakeState.FadingOut)
			{
				Fade = FadeOutTime > 0 ? Fade - deltaTime / FadeOutTime : 0f;

				if (Fade <= 0f)
				{
					Fade = 0f;
					CurrentState = CameraShakeState.Inactive;
				}
			}

			if (CurrentState == CameraShakeState.Inactive)
			{
				return Vector3.zero;
			}

			NoiseTime += deltaTime * Roughness;

			Vector3 noise = new Vector3(
				Mathf.PerlinNoise(NoiseTime, NoiseSeeds.x) - 0.5f,
				Mathf.PerlinNoise(NoiseTime, NoiseSeeds.y) - 0.5f,
				Mathf.PerlinNoise(NoiseTime, NoiseSeeds.z) - 0.5f);

			return noise * 2f * Magnitude * Fade;
		}
	}
}
