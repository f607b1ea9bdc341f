/*
 * Turns ball landings into expanding impulses and hands them to the material helper each frame.
 * Update re-subscribes to the ball's ground events whenever the Ball field changes, ages and
 * prunes the impulses, then pushes the list to ImpulseMaterialHelper. The newest impulse is the
 * pressured one: while the ball stays grounded and that impulse has expanded less than
 * PressureExpandFollowPercentLimit, its anchor is refreshed from the floor checker every frame.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Impulse
{
	public class ImpulseEvents : MonoBehaviour
	{
		[Header(EditorAttentionHeaders.EditorFilledValues)]
		public ImpulseMaterialHelper ImpulseMaterialHelper;

		[Header(EditorAttentionHeaders.ForWatchingAndEditor)]
		public BallPhysics Ball; // Assigned by other script
		/// <summary>
		/// Last ball subscribed to; compared with Ball to notice when another script reassigns it.
		/// </summary>
		private BallPhysics _Ball = null;

	/// Settings

		public float ExpandTime = 1.0f;
		public float MinSize = 0.5f;
		public float MaxSize = 1.0f;
		public float SizeStartGrowAtSpeed = 4.0f;
		public float PressureExpandFollowPercentLimit = 0.75f;
		
		[Header(EditorAttentionHeaders.ForWatchingPurposes)]
		public List<Impulse> Impulses = new List<Impulse>();
		private Impulse PressuredImpulse; // Latest impulse added

		void Start()
		{
			
		}
		
		void Update()
		{
			// Unsubscribing from the old ball before subscribing to the new one stops a replaced
			// ball from still calling these listeners.
			if(Ball != _Ball)
			{
				UnregisterFromBall();

				_Ball = Ball;

				RegisterToBall();
			}

			if(Impulses.Count > 0)
			{
				Impulses.ForEach(x => x.Update());
				// Drops impulses that have finished expanding or whose anchor transform is gone.
				Impulses.RemoveAll(x => x.Expanded || x.Transform == null);
			}

			UpdatePressuredImpulse();

			ImpulseMaterialHelper.SetImpulses(Impulses);
		}

		private void UpdatePressuredImpulse()
		{
			if(PressuredImpulse != null)
			{
				if(PressuredImpulse.ExpandPercent < PressureExpandFollowPercentLimit)
				{
					SetTouchInformation(PressuredImpulse, Ball.FloorChecker);
				}
				else
				{
					UnregisterPressuredImpulse();
				}
			}
		}

		private void RegisterToBall()
		{
			if(_Ball != null)
			{
				_Ball.OnStartingTouchingGround += OnStartingTouchingGroundListener;
				_Ball.OnEndingTouchingGround += OnEndingTouchingGroundListener;
			}
		}

		private void UnregisterFromBall()
		{
			if(_Ball != null)
			{
				_Ball.OnStartingTouchingGround -= OnStartingTouchingGroundListener;
				_Ball.OnEndingTouchingGround -= OnEndingTouchingGroundListener;
			}
		}

		private void OnStartingTouchingGroundListener(BallPhysics ball)
		{
			ColliderChecker floorChecker = ball.FloorChecker;

			bool hasObstacleCollider = false;
			// Find returns the first collider with no IKiller in its parents; an impulse is made
			// only when such a collider is under the ball.
			if(floorChecker.Colliders.Find(x => x.GetComponentInParent<IKiller>() == null))
			{
				hasObstacleCollider = true;
			}
			if(!hasObstacleCollider)
			{
				return;
			}

			Impulse impulse = new Impulse();
			impulse.ExpandTime = ExpandTime;

			impulse.Size = MinSize;
			if(ball.DropSpeedWhenTouchedGround > SizeStartGrowAtSpeed)
			{
				// Size grows linearly from MinSize at SizeStartGrowAtSpeed to MaxSize at
				// MaxDownSpeed; e.g. min 0.5, max 1, start 4, max speed 12, drop 8 gives 0.5 + 0.5
				// × 0.5 = 0.75.
				impulse.Size += (MaxSize - MinSize) * ((ball.DropSpeedWhenTouchedGround - SizeStartGrowAtSpeed) / (ball.MaxDownSpeed - SizeStartGrowAtSpeed));
			}

			SetTouchInformation(impulse, floorChecker);

			Impulses.Add(impulse);

			RegisterPressuredImpulse(impulse);
		}

		private void OnEndingTouchingGroundListener(BallPhysics ball)
		{
			UnregisterPressuredImpulse();
		}
		
		private void RegisterPressuredImpulse(Impulse impulse)
		{
			PressuredImpulse = impulse;
		}

		private void UnregisterPressuredImpulse()
		{
			PressuredImpulse = null;
		}

		/// <summary>
		/// Anchors the impulse to the first touched collider and stores the checker's center in
		/// that collider's local space; when nothing is touched the anchor is cleared, so the next
		/// Update removes the impulse.
		/// </summary>
		private void SetTouchInformation(Impulse impulse, ColliderChecker checker)
		{
			if(!checker.Touching)
			{
				impulse.Transform = null;
				impulse.Position = Vector3.zero;
			}
			else
			{
				impulse.Transform = checker.Colliders[0].transform;
				impulse.Position = impulse.Transform.InverseTransformPoint(checker.transform.TransformPoint(checker.Center));
			}
		}
	}
}
