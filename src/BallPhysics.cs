/*
 * Drives a rigidbody ball that squashes and bounces on the floor. Each FixedUpdate clamps vertical
 * speed, reads the floor and side checkers, and, while the ball is live and grounded, advances a
 * squash animation that ends in an upward impulse. ForceRebounce and TimeRebounce are the two
 * animation modes, and both feed CompressionPercent into Compress. Compress rescales the transform
 * and shrinks the sphere collider while keeping the ball on the floor. If the ball leaves the
 * ground mid-squash, RegainForm eases the squash back out. Start must run before Compress so the
 * original scale and radius are known.
 */
using UnityEngine;

public class BallPhysics : MonoBehaviour
{
	public enum BounceAnimTypeEnum { ForceBased, TimeBased }
	public enum BounceAnimProgressionEnum { Linear, Parabolic }
	public enum BouncePhaseEnum { Compressing, Rebouncing, Completed }

	/// <summary>
	/// Raised from CalculateCollisions on the fixed step where the floor checker first reports
	/// contact, after DropSpeedWhenTouchedGround has been recorded; BallSounds plays its landing
	/// sound from it.
	/// </summary>
	public event EventWithSelf<BallPhysics> OnStartingTouchingGround;
	/// <summary>
	/// Raised on the fixed step where the floor checker stops reporting contact.
	/// </summary>
	public event EventWithSelf<BallPhysics> OnEndingTouchingGround;

	[Header(EditorAttentionHeaders.EditorFilledValues)]
	public Rigidbody Rigidbody;
	public SphereCollider SphereCollider;
	public ColliderChecker FloorChecker;
	public ColliderChecker RightSideChecker;
	public ColliderChecker LeftSideChecker;
	public BounceAnimTypeEnum BounceAnimationType;
	public BounceAnimProgressionEnum BounceProgressionType;

	[Header(EditorAttentionHeaders.ForWatchingAndEditor)]
	public float BounceForce = 5;
	public float MaxUpSpeed = 5;
	public float MaxDownSpeed = 20;
	public float RebounceTime = 0.1f;
	public float CompressionAmount = 0.25f;

	public bool UseDropSpeedForRebounce = true;
	/// <summary>
	/// Drop speed that earns the full squash; slower landings scale the squash and its duration
	/// down in proportion, and zero or less turns that scaling off.
	/// </summary>
	public float FullRebounceAtDropSpeed = 5;

	public float RebounceCooldownFrames = 1; // That number of frames to skip rebounding
	public bool Live = true; // A ball that isn't live won't be bounced when touching the ground, nor it will move

	[Header(EditorAttentionHeaders.ForWatchingPurposes)]
	public bool CollidedWithGround;
	public bool CollidedWithRightWall;
	public bool CollidedWithLeftWall;
	public bool CollidedWithCeiling;
	public bool TouchingGround;
	public float CurrentVerticalSpeed;
	public float PreviousVerticalSpeed;
	public float DropSpeedWhenTouchedGround;
	public bool Rebouncing;
	public bool RegainingForm;
	/// <summary>
	/// In force-based mode CompressionForce climbs from 0 to CompressionForceLimit while
	/// Compressing and falls back to 0 while Rebouncing. CompressionPercent is what Compress
	/// renders, clamped there to -1 (stretched) through 1 (fully squashed).
	/// </summary>
	public float CompressionForce;
	public float CompressionForceLimit;
	public float CompressionPercent;
	public BouncePhaseEnum RebouncePhase;
	private float CurrentCompressTime;
	private float CurrentRebounceTime;
	/// <summary>
	/// Fixed steps left during which a new rebounce may not start; it is reloaded from
	/// RebounceCooldownFrames when a rebounce completes and decremented every fixed step, grounded
	/// or not.
	/// </summary>
	private float CurrentRebounceCooldownFrame;
	/// <summary>
	/// Set by each upward impulse and cleared on the first fixed step with downward velocity, so
	/// floor contact is ignored while the ball is still leaving the floor.
	/// </summary>
	private bool BounceFloorCheckGracePeriod;
	/// <summary>
	/// Unsquashed scale and collider radius; Compress always derives from these rather than from
	/// the current values, so repeated squashing does not accumulate.
	/// </summary>
	private Vector3 OriginalSize;
	private float OriginalSphereRadius;

	void Start()
	{
		OriginalSize = transform.localScale;
		OriginalSphereRadius = SphereCollider.radius;
	}

	void Update()
	{
	}

	void FixedUpdate()
	{
		// Clamping speed

		float clampedY = Mathf.Clamp(Rigidbody.velocity.y, -MaxDownSpeed, MaxUpSpeed);
		Vector3 velocity = Rigidbody.velocity;
		velocity.y = clampedY;
		Rigidbody.velocity = velocity;

		// Touching ground detection

		CalculateCollisions();

		// While the grace period holds after a bounce, the floor checker can still report contact;
		// TouchingGround is cleared then so the ball does not start a second rebounce before it
		// leaves.
		if (CollidedWithGround)
		{
			if (!BounceFloorCheckGracePeriod)
			{
				TouchingGround = true;
			}
			else
			{
				TouchingGround = false;
			}
		}
		else
		{
			TouchingGround = false;
		}

		// Rebounce cooldown

		bool rebounceAllowed = true;

		// Checked before this step's rebounce, so with RebounceCooldownFrames = 1 the fixed step
		// right after a completed bounce cannot start another one.
		if (CurrentRebounceCooldownFrame > 0)
		{
			rebounceAllowed = false;
			CurrentRebounceCooldownFrame--;
		}

		// Floor checking grace period logic

		if (Rigidbody.velocity.y < 0)
		{
			// Cleared after TouchingGround was already computed, so the floor can register again
			// only from the next fixed step.
			BounceFloorCheckGracePeriod = false;
		}

		// Rebouncing

		if (Live && TouchingGround)
		{
			// Landing again cancels any unfinished regain-form easing, and the rebounce takes over
			// from whatever squash is left.
			RegainingForm = false;

			if (rebounceAllowed)
			{
				Rebounce();
			}
		}

		// Leaving the floor mid-rebounce hands the leftover squash to RegainForm, which eases it
		// out over the following airborne steps.
		if (!TouchingGround && Rebouncing)
		{
			// Little rebounce  if not full compressed

			if (TouchingGround && RebounceTime > 0 && BounceAnimationType == BounceAnimTypeEnum.ForceBased)
			{
				CurrentRebounceTime = RebounceTime / 2 * CompressionPercent;

				if (FullRebounceAtDropSpeed > 0 && RebouncePhase == BouncePhaseEnum.Compressing && CompressionForceLimit > 0)
				{
					// Rebouncing lower based on the how much the ball was bouncing at start

					float compressedForceRatio = 1 - CompressionForce / CompressionForceLimit;
					float addedForce = DropSpeedWhenTouchedGround * compressedForceRatio;

					Rigidbody.AddForce(Vector3.down * addedForce, ForceMode.Impulse);
				}
			}

			RegainingForm = true;
			Rebouncing = false;
		}

		if (RegainingForm)
		{
			RegainForm();
		}
	}

	void LateUpdate()
	{
	}

	private void RegainForm()
	{
		if (BounceAnimationType == BounceAnimTypeEnum.ForceBased)
		{
			RegainFormForceBased();
		}
		else if (BounceAnimationType == BounceAnimTypeEnum.TimeBased)
		{
			RegainFormTimeBased();
		}
	}

	/// <summary>
	/// Treats the remaining squash as both force and limit, then removes Limit /
	/// CurrentRebounceTime * fixedDeltaTime, which is a fixed fraction of what remains;
	/// CurrentRebounceTime is not advanced here. With percent 0.5, CurrentRebounceTime 0.05 and a
	/// 0.02 step, each call keeps 60%: 0.5, 0.3, 0.18 and so on. If the step is at least
	/// CurrentRebounceTime, the squash is removed at once.
	/// </summary>
	private void RegainFormForceBased()
	{
		if (CompressionPercent > 0)
		{
			CompressionForce = CompressionPercent;
			CompressionForceLimit = CompressionPercent;

			float increaseForce = GetIncrementFromLinearForce();

			CompressionForce -= increaseForce;
			CompressionForce = Mathf.Max(CompressionForce, 0);

			CompressionPercent = CompressionForce;

			Compress();
		}
		else
		{
			RegainingForm = false;
		}
	}

	/// <summary>
	/// Subtracts fixedDeltaTime / (RebounceTime / 2) from CompressionPercent on each call. With
	/// RebounceTime 0.1 and a 0.02 step that is 0.4 per step: 1, 0.6, 0.2, then -0.2, where the
	/// timer reaches zero and regaining stops, leaving a slight stretch. With RebounceTime zero,
	/// progress stays 1 and the squash clears at once.
	/// </summary>
	private void RegainFormTimeBased()
	{
		float totalTime = RebounceTime / 2;

		CurrentRebounceTime = totalTime * CompressionPercent;

		CurrentRebounceTime -= Time.fixedDeltaTime;

		float progress = 1;

		if (totalTime > 0)
		{
			progress = 1 - CurrentRebounceTime / totalTime;
		}

		CompressionPercent = 1 - progress;

		Compress();

		if (CurrentRebounceTime <= 0)
		{
			RegainingForm = false;
		}
	}

	private void Rebounce()
	{
		if (BounceAnimationType == BounceAnimTypeEnum.ForceBased)
		{
			ForceRebounce();
		}
		else if (BounceAnimationType == BounceAnimTypeEnum.TimeBased)
		{
			TimeRebounce();
		}
	}

	/// <summary>
	/// The first call on a landing sets the limit and duration from the drop speed; each call then
	/// moves CompressionForce toward the limit and back to zero. Example, linear, with
	/// FullRebounceAtDropSpeed 5, drop speed 2.5, RebounceTime 0.1 and a 0.02 step: ratio 0.5,
	/// limit 2.5, CurrentRebounceTime 0.025, increment 2.0. Force goes 2.0, 2.5 (phase flips), 0.5,
	/// 0, and the bounce fires on the fourth step.
	/// </summary>
	private void ForceRebounce()
	{
		// Set up the animation rebounce time for simple time based and for a "complete" rebounce
		float totalTime = RebounceTime / 2;

		if (RebounceTime > 0)
		{
			if (!Rebouncing)
			{
				Rebouncing = true;

				RebouncePhase = BouncePhaseEnum.Compressing;

				float forceLimitRatio = 1;

				if (UseDropSpeedForRebounce && FullRebounceAtDropSpeed > 0)
				{
					forceLimitRatio = Mathf.Min(1, DropSpeedWhenTouchedGround / FullRebounceAtDropSpeed);
				}

				if (FullRebounceAtDropSpeed <= 0)
				{
					CompressionForceLimit = forceLimitRatio;
				}
				else
				{
					CompressionForceLimit = FullRebounceAtDropSpeed * forceLimitRatio;
				}

				// Each phase lasts about this long; a drop speed of zero makes it zero, so
				// GetIncrementFromLinearForce returns the whole limit.
				CurrentRebounceTime = totalTime * forceLimitRatio;
			}

			// The actual animation counting starts

			float forceAddition = 0;

			if (BounceProgressionType == BounceAnimProgressionEnum.Linear)
			{
				forceAddition = GetIncrementFromLinearForce();
			}
			else if (BounceProgressionType == BounceAnimProgressionEnum.Parabolic)
			{
				forceAddition = GetIncrementFromForceParabola();
			}

			// Apply force addition

			if (RebouncePhase == BouncePhaseEnum.Compressing)
			{
				CompressionForce += forceAddition;
				CompressionForce = Mathf.Min(CompressionForce, CompressionForceLimit);
			}
			else
			{
				CompressionForce -= forceAddition;
				CompressionForce = Mathf.Max(CompressionForce, 0);
			}

			// Transform force into percent for the actual compression

			CompressionPercent = CompressionForce / CompressionForceLimit;

			// Combined with the line above this equals CompressionForce / FullRebounceAtDropSpeed,
			// so gentle landings squash less. A zero limit gives 0/0 = NaN here, which Compress
			// ignores.
			if (FullRebounceAtDropSpeed > 0)
			{
				CompressionPercent *= CompressionForceLimit / FullRebounceAtDropSpeed;
			}

			Compress();
		}
		else
		{
			RebouncePhase = BouncePhaseEnum.Completed;
		}

		// Phase changes are checked after this step's force is applied, so a reversal shows from
		// the next step; with a zero limit both transitions happen on consecutive steps with no
		// visible squash.
		if (RebouncePhase == BouncePhaseEnum.Compressing)
		{
			if (CompressionForce >= CompressionForceLimit)
			{
				RebouncePhase = BouncePhaseEnum.Rebouncing;
				CompressionForce = CompressionForceLimit;
			}
		}
		else if (RebouncePhase == BouncePhaseEnum.Rebouncing)
		{
			if (CompressionForce <= 0)
			{
				RebouncePhase = BouncePhaseEnum.Completed;
			}
		}

		// Completion reloads the cooldown and fires the impulse; a RebounceTime of zero or less
		// lands here on the first call and bounces with no squash.
		if (RebouncePhase == BouncePhaseEnum.Completed)
		{
			Rebouncing = false;

			CurrentRebounceCooldownFrame = RebounceCooldownFrames;

			Bounce();
		}
	}

	/*
	 * Gets an amount that will scale by the size of the animation time, which will get multiplied into the first value,
	 * meaning that the whole animation, when used with this, will take the time of "CurrentRebounceTime"   
	 */
	private float GetIncrementFromLinearForce()
	{
		// A zero duration moves the whole limit in one step.
		if (CurrentRebounceTime == 0)
		{
			return CompressionForceLimit;
		}

		return CompressionForceLimit / CurrentRebounceTime * Time.fixedDeltaTime;
	}

	/// <summary>
	/// Eases the force along h(f) = (1 - f)^2, where h is the missing share of the limit, 1 -
	/// CompressionForce / limit. f moves by fixedDeltaTime / CurrentRebounceTime toward 1 while
	/// compressing and toward 0 while rebouncing; the returned step is the change in h times the
	/// limit. From rest, a 0.1 step moves h from 1 to 0.81, adding 19% of the limit. From full, the
	/// first rebounce step moves h from 0 to 0.01, removing 1%.
	/// </summary>
	private float GetIncrementFromForceParabola()
	{
		if (CompressionForceLimit == 0)
		{
			return 0;
		}

		float forceAddition = 0;

		float increase = 0;

		if (CurrentRebounceTime <= 0)
		{
			increase = 1;
		}
		else
		{
			increase = Time.fixedDeltaTime / CurrentRebounceTime;
		}

		if (RebouncePhase == BouncePhaseEnum.Rebouncing && !RegainingForm)
		{
			increase = -increase;
		}

		float f;
		float forceRatio = 1 - CompressionForce / CompressionForceLimit;

		if (RebouncePhase == BouncePhaseEnum.Compressing)
		{
			f = 1 - Mathf.Sqrt(forceRatio);
		}
		else
		{
			f = 1 - Mathf.Sqrt(forceRatio);
		}

		float f2 = Mathf.Min(1, f + increase);

		float currentHeight = Mathf.Pow(f, 2) - 2 * f + 1;
		float nextHeight = Mathf.Pow(f2, 2) - 2 * f2 + 1;

		// Inside the curve the step is the height difference; at either end the fallbacks return
		// an overshoot based on the current force, and the clamps in ForceRebounce bound the
		// result.
		if (nextHeight > 0 && nextHeight < 1)
		{
			float diff = Mathf.Abs(nextHeight - currentHeight);

			// f^2 - 2f + 1

			forceAddition = CompressionForceLimit * diff;
		}
		else if (nextHeight <= 0)
		{
			forceAddition = CompressionForce + 1;
		}
		else
		{
			forceAddition = CompressionForceLimit - CompressionForce + 1;
		}

		return forceAddition;
	}

	/// <summary>
	/// A single timer of reboundTime drives progress from 0 to 1, and the squash follows a curve
	/// that peaks at progress 0.5, scaled by the drop-speed ratio.
	/// </summary>
	private void TimeRebounce()
	{
		// Get rebounce time with respect to speed

		float reboundTime = RebounceTime;

		float forceLimitRatio = 1;

		if (UseDropSpeedForRebounce && FullRebounceAtDropSpeed > 0)
		{
			forceLimitRatio = Mathf.Min(1, DropSpeedWhenTouchedGround / FullRebounceAtDropSpeed);
		}

		// Duration lies between half and all of RebounceTime. Example: RebounceTime 0.2, drop
		// speed 2.5 and FullRebounceAtDropSpeed 5 give ratio 0.5 and reboundTime 0.1. After the
		// first 0.02 step, progress is 0.2 and the linear percent 0.4, scaled to 0.2.
		reboundTime = Mathf.Max(RebounceTime * forceLimitRatio, RebounceTime / 2); // Calculate farer speed proximity to max speed

		// Calculate timer

		if (!Rebouncing)
		{
			Rebouncing = true;

			// Landing while a squash is still showing shortens the timer by up to half, skipping
			// part of the compression.
			float compressProgress = reboundTime / 2 * CompressionPercent;

			CurrentRebounceTime = reboundTime - compressProgress;
		}

		CurrentRebounceTime -= Time.fixedDeltaTime;

		CurrentRebounceTime = Mathf.Max(CurrentRebounceTime, 0);

		float progress = 1;

		if (reboundTime > 0)
		{
			progress = 1 - CurrentRebounceTime / reboundTime;
		}

		// Calculate percent depending on formula (linear and parabolic are different)

		float percent = 0;

		if (BounceProgressionType == BounceAnimProgressionEnum.Linear)
		{
			percent = progress <= 0.5f ? progress * 2 : 2 - progress * 2;
		}
		else if (BounceProgressionType == BounceAnimProgressionEnum.Parabolic)
		{
			// Parabola through 0 at progress 0 and 1 with a peak of 1 at 0.5; the linear branch
			// above is the matching triangle.
			percent = -4 * Mathf.Pow(progress, 2) + 4 * progress;
		}

		percent *= forceLimitRatio;

		CompressionPercent = percent;

		Compress();

		// Finish rebounce

		if (CurrentRebounceTime <= 0)
		{
			Rebouncing = false;

			CurrentRebounceCooldownFrame = RebounceCooldownFrames;

			Bounce();
		}
	}


	/// <summary>
	/// ForceMode.Impulse changes velocity by BounceForce divided by the body's mass; the next
	/// FixedUpdate still caps upward speed at MaxUpSpeed.
	/// </summary>
	private void Bounce()
	{
		if (!Live)
		{
			return;
		}

		Rigidbody.AddForce(BounceForce * Vector3.up, ForceMode.Impulse);


		BounceFloorCheckGracePeriod = true;
	}

	/// <summary>
	/// Same impulse and grace period as Bounce, with a force chosen by the caller; BallSpawner uses
	/// it to launch a freshly spawned ball.
	/// </summary>
	public void AddBounceForce(float force)
	{
		if (!Live)
		{
			return;
		}

		Rigidbody.AddForce(force * Vector3.up, ForceMode.Impulse);

		BounceFloorCheckGracePeriod = true;
	}

	private void Compress()
	{
		Compress(CompressionPercent);
	}

	/// <summary>
	/// NaN or infinite percents leave the current shape untouched.
	/// </summary>
	private void Compress(float percent)
	{
		if (float.IsInfinity(percent) || float.IsNaN(percent))
		{
			return;
		}

		percent = Mathf.Clamp(percent, -1, 1);

		float compressNormal = CompressionAmount * percent;
		Vector3 size = OriginalSize;

		// Squashes the height and widens both horizontal axes by half as much. With
		// CompressionAmount 0.25 and percent 1, the scale becomes 1.125, 0.75, 1.125 of the
		// original; negative percents stretch instead.
		Vector3 scale = new Vector3(1 + compressNormal / 2, 1 - compressNormal, 1 + compressNormal / 2);

		size.Scale(scale);

		transform.localScale = size;

		// Modify sphere collider

		float ratio = GetSphereColliderYAxisRatio();

		// Unity sizes a sphere collider by its largest lossy scale axis, so multiplying by the
		// y-to-largest ratio keeps the collider's world radius equal to the squashed half-height.
		// The old radius is kept to measure the change.
		float posYOffset = SphereCollider.radius;

		SphereCollider.radius = OriginalSphereRadius * ratio;

		// Fix floating position

		if (TouchingGround)
		{
			// While grounded, the centre moves by the radius change, converted to world space, so
			// the bottom stays on the floor: a shrinking radius moves the ball down and a growing
			// one moves it up.
			posYOffset = SphereCollider.radius - posYOffset;

			if (!Mathf.Approximately(posYOffset, 0))
			{
				Vector3 offset = new Vector3(0, posYOffset, 0);
				offset = SphereCollider.transform.TransformVector(offset);

				Rigidbody.MovePosition(Rigidbody.position + offset);
			}
		}
	}

	/// <summary>
	/// Runs before the ground logic in FixedUpdate. Edge detection compares the previous
	/// CollidedWithGround with the checker before the flags are overwritten, so both events must
	/// stay above that assignment.
	/// </summary>
	private void CalculateCollisions()
	{
		// Calculate vertical speed for compression modification calculations

		CurrentVerticalSpeed = Mathf.Abs(Rigidbody.velocity.y);

		// Check if bouncer just hit ground

		if (!CollidedWithGround && FloorChecker.Touching)
		{
			// The larger of this step's and the previous step's speed is kept, since the contact
			// step may already have slowed the ball.
			DropSpeedWhenTouchedGround = Mathf.Max(CurrentVerticalSpeed, PreviousVerticalSpeed);

			CallOnStartingTouchingGround();
		}

		if (CollidedWithGround && !FloorChecker.Touching)
		{
			OnEndingTouchingGround?.Invoke(this);
		}

		// Collision values

		CollidedWithGround = FloorChecker.Touching;
		CollidedWithRightWall = RightSideChecker.Touching;
		CollidedWithLeftWall = LeftSideChecker.Touching;

		// Blocks the tower from turning toward a side whose wall the ball is touching.
		if (Tower.SceneInstance != null)
		{
			Tower tower = Tower.SceneInstance;

			tower.TurningRightAllowed = !CollidedWithRightWall;
			tower.TurningLeftAllowed = !CollidedWithLeftWall;
		}

		// Data saving

		PreviousVerticalSpeed = CurrentVerticalSpeed;
	}

	// Sphere collider Y axis ratio to local scale
	private float GetSphereColliderYAxisRatio()
	{
		// Ratio of the y lossy scale to the largest axis, which is 1 when unsquashed; Compress
		// uses it to size the collider.
		Vector3 lossyScale = SphereCollider.transform.lossyScale;

		float greaterValue = lossyScale.x;

		if (greaterValue < lossyScale.y)
		{
			greaterValue = lossyScale.y;
		}
		if (greaterValue < lossyScale.z)
		{
			greaterValue = lossyScale.z;
		}

		return lossyScale.y / greaterValue;
	}

	private float GetGlobalSphereColliderRadius(float additionalLocalSize)
	{
		return (SphereCollider.radius + additionalLocalSize) * SphereCollider.transform.lossyScale.y / GetSphereColliderYAxisRatio();
	}

	// Method for event, since you can't add events from outside when there are none to raise

	protected void CallOnStartingTouchingGround()
	{
		OnStartingTouchingGround?.Invoke(this);
	}
}
