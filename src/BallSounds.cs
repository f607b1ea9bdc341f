/*
 * Plays the ball's audio. A randomly chosen landing sound gets a pitch that drifts in a bounded
 * random walk, and a slam is layered on top for fast landings. Looping wind and spiral sounds
 * follow BallWindEffect with fades, and a heavy hit plays when the floor-breaker skill starts.
 * Start subscribes to the ball and skill events and caches the inspector volumes as fade targets.
 * Update then runs the fades and the level start and end volume ramps, which also reach the
 * landing sound already playing.
 */
using System.Collections.Generic;
using UnityEngine;

public class BallSounds : MonoBehaviour
{
	[Header(EditorAttentionHeaders.EditorFilledValues)]
	public BallPhysics Ball;
	public BallFloorBreakerSkill FloorBreakerSkill;
	public BallWindEffect WindEffect;
	public List<AudioSource> LightSounds;
	public List<AudioSource> HeavySounds;
	public AudioSource GroundSlamSound;
	public AudioSource GroundBreakSound;
	public AudioSource SpeedSound;
	public AudioSource SpiralSound;

	public float MinPitch = 0.25f;
	public float MaxPitch = 3;
	public float StartPitch = 1;
	public int MinRepeats = 1;
	public int MaxRepeats = 3;
	public float MinChange = 0.05f;
	public float MaxChange = 0.2f;
	public int Repeats = 0;
	public int KeepingChangeDirection = 0;

	[Header(EditorAttentionHeaders.ForWatchingPurposes)]
	public float Pitch = 1;
	public int CurrentChangeDirection = 0;
	private AudioSource CurrentRebounceSound;
	private float SpeedPulseStartVolume = 1;
	public float SpeedSoundDecayRate = 4;
	private float SpeedPulseVolume = 1;
	private float SpiralStartVolume = 1;
	public float SpiralSoundFadeInRate = 4;
	public float SpiralSoundFadeOutRate = 4;
	private float SpiralVolume = 1;
	public float TowerStartPitchVolume = 0.5f;
	public float TowerStartPitchChangeSpeed = 1;
	private float PitchVolume = 1;
	private bool LevelStartPitchVolume = true;
	public float CompleteTowerPitchVolume = 0.5f;
	public float CompleteTowerPitchChangeSpeed = 1;
	private bool LevelEndPitchVolume = false;

	void Start()
	{
		Ball.OnStartingTouchingGround += OnStartingTouchingGroundListener;
		FloorBreakerSkill.OnFloorBreakStart += OnFloorBreakStartListener;

		Pitch = StartPitch;
		PitchVolume = TowerStartPitchVolume;
		SpeedPulseStartVolume = SpeedSound.volume;
		SpiralStartVolume = SpiralSound.volume;
	}

	void Update()
	{
		UpdateSpeedSound();
		UpdatePitchVolume();
	}

	private void UpdateSpeedSound()
	{
		if (WindEffect.LightTrailPlaying)
		{
			// While the trail shows, the speed loop stays at full volume. Once it stops, volume
			// falls by SpeedSoundDecayRate per second and the source stops at zero, so a start
			// volume of 1 with rate 4 fades out in a quarter second.
			SpeedPulseVolume = SpeedPulseStartVolume;
			SpeedSound.volume = SpeedPulseStartVolume;

			if (!SpeedSound.isPlaying)
			{
				SpeedSound.Play();
			}
		}

		if (!WindEffect.LightTrailPlaying && SpeedSound.isPlaying)
		{
			if (SpeedPulseVolume > 0)
			{
				SpeedPulseVolume -= Time.deltaTime* SpeedSoundDecayRate;
				SpeedSound.volume = SpeedPulseVolume;
			} else
			{
				SpeedSound.Stop();
			}
		}

		if (WindEffect.SpiralPlaying)
		{
			if (!SpiralSound.isPlaying)
			{
				// Each new spiral play fades in from silence up to about the cached start volume.
				SpiralVolume = 0;
				SpiralSound.Play();
			}

			if (SpiralVolume < SpiralStartVolume)
			{
				SpiralVolume += Time.deltaTime * SpiralSoundFadeInRate;
			}
		}

		if (!WindEffect.SpiralPlaying)
		{
			if (SpiralVolume > 0)
			{
				SpiralVolume -= Time.deltaTime * SpiralSoundFadeOutRate;
			}
			else if(SpiralSound.isPlaying)
			{
				SpiralSound.Stop();
			}
		}

		SpiralSound.volume = SpiralVolume;
	}

	private void OnStartingTouchingGroundListener(BallPhysics ball)
	{
		PlayRebounceSound();
	}

	public void PlayRebounceSound()
	{
		// Only one landing sound plays at a time; the previous one is cut off.
		if (CurrentRebounceSound != null)
		{
			CurrentRebounceSound.Stop();
		}

		CurrentRebounceSound = LightSounds.GetRandom();

		UpdatePitch();

		if (CurrentRebounceSound != null)
		{
			CurrentRebounceSound.Play();
		}

		if (WindEffect.LightTrailPlaying)
		{
			// Position of the landing speed between the trail threshold and MaxDownSpeed. With a
			// threshold of 10, MaxDownSpeed 20 and a drop speed of 15, the slam plays at 0.5, or
			// at 0.375 with the skill active.
			float droppedSpeedRatio = (Ball.DropSpeedWhenTouchedGround - WindEffect.LightTrailStartsAtSpeed) / (Ball.MaxDownSpeed - WindEffect.LightTrailStartsAtSpeed);

			if (FloorBreakerSkill.SkillActive)
			{
				droppedSpeedRatio *= 0.75f;
			}

			GroundSlamSound.volume = droppedSpeedRatio;
			GroundSlamSound.Play();
		}
	}

	private void UpdatePitch()
	{
		// The pitch holds for a random number of landings, MinRepeats to MaxRepeats inclusive
		// because the integer Random.Range excludes its maximum, then steps by a random amount.
		Repeats--;

		if (Repeats <= 0)
		{
			Repeats = Random.Range(MinRepeats, MaxRepeats + 1);

			float change = Random.Range(MinChange, MaxChange);

			float sign = 0;

			bool wasKeeping = KeepingChangeDirection > 0;
			bool goingUpValid = Pitch + change < MaxPitch;
			bool goingDownValid = Pitch - change > MinPitch;

			// While a direction is being kept, the step follows it even past a bound; that ends
			// the run and leaves the clamp to hold the range. Otherwise the step heads away from a
			// bound it would cross, or picks a direction at random.
			if (KeepingChangeDirection > 0)
			{
				if (CurrentChangeDirection == 1)
				{
					if (!goingUpValid)
					{
						KeepingChangeDirection = 0;
					}
				} else if (CurrentChangeDirection == -1)
				{
					if (!goingDownValid)
					{
						KeepingChangeDirection = 0;
					}
				}

				sign = CurrentChangeDirection;
			} else if (!goingUpValid && goingDownValid)
			{
				sign = -1;
			}else if (!goingDownValid && goingUpValid)
			{
				sign = 1;
			} else
			{
				sign = Mathf.Sign(Random.Range(-1f, 1f));
			}

			change *= sign;

			Pitch += change;
			Pitch = Mathf.Clamp(Pitch, MinPitch, MaxPitch);

			KeepingChangeDirection--;

			// When a run ends, a new length is drawn; a finished run reverses direction, while a
			// free step keeps the direction it just took.
			if (KeepingChangeDirection <= 0)
			{
				KeepingChangeDirection = Random.Range(0, 3); // 0 or more means a "free range" and making possible to change the direction at anytime

				if (wasKeeping)
				{
					CurrentChangeDirection = -CurrentChangeDirection;
				} else
				{
					CurrentChangeDirection = Mathf.RoundToInt(Mathf.Sign(change));
				}
			}
		}

		CurrentRebounceSound.pitch = Pitch;
		CurrentRebounceSound.volume = PitchVolume;
	}

	private void OnFloorBreakStartListener(BallFloorBreakerSkill skill)
	{
		// The heavy hit plays at a fixed 0.75 volume, independent of the pitch volume.
		AudioSource audio = HeavySounds.GetRandom();

		audio.volume = 0.75f;
		audio.Play();
	}

	private void UpdatePitchVolume()
	{
		// After the level starts, the landing volume ramps up from TowerStartPitchVolume to 1;
		// from 0.5 at speed 1 this takes half a second. Once the tower is completed, it ramps down
		// to CompleteTowerPitchVolume.
		if (LevelStartPitchVolume)
		{
			PitchVolume += Time.deltaTime * TowerStartPitchChangeSpeed;
			PitchVolume = Mathf.Min(PitchVolume, 1);

			if (PitchVolume >= 1)
			{
				LevelStartPitchVolume = false;
			}
		}

		if (Tower.SceneInstance != null && Tower.SceneInstance.Completed)
		{
			LevelEndPitchVolume = true;
			LevelStartPitchVolume = false;
		}

		if (LevelEndPitchVolume)
		{
			if (PitchVolume > CompleteTowerPitchVolume)
			{
				PitchVolume -= Time.deltaTime * CompleteTowerPitchChangeSpeed;
			}
		}

		// Apply volume to current sfx, there can't be any of this applying when one is generated, since volume won't be always 1

		if (CurrentRebounceSound != null)
		{
			CurrentRebounceSound.volume = PitchVolume;
		}
	}
}
