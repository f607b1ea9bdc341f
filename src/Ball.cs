using UnityEngine;

/// <summary>
/// Root component of a ball prefab: links its physics and floor breaker skill, and takes the
/// death a Killer deals. Whether the ball is live is kept by BallPhysics alone.
/// </summary>
public class Ball : MonoBehaviour, IKillable
{
	public event EventWithSelf<Ball> OnDeath;

	[Header(EditorAttentionHeaders.EditorFilledValues)]
	public BallPhysics Physics;
	public BallFloorBreakerSkill FloorBreakerSkill;

	/// <summary>
	/// The physics' Live flag, so a ball that is not live is also not bounced.
	/// </summary>
	public bool Live
	{
		get { return Physics.Live; }
	}

	/// <summary>
	/// Only the first call counts: it stops the ball being live and raises OnDeath once. A ball
	/// that is already not live ignores later kills.
	/// </summary>
	public void Die()
	{
		if (!Physics.Live)
		{
			return;
		}

		Physics.Live = false;

		OnDeath?.Invoke(this);
	}
}
