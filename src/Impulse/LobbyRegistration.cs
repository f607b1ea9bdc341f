/*
 * Lets lobby code hand a ball, or its physics, to ImpulseEvents so impulses follow that ball.
 */
using UnityEngine;

namespace Impulse
{
	public class LobbyRegistration : MonoBehaviour
	{
		[Header(EditorAttentionHeaders.EditorFilledValues)]
		public ImpulseEvents ImpulseEvents;

		public void Register(Ball ball)
		{
			Register(ball.Physics);
		}

		public void Register(BallPhysics ballPhysics)
		{
			ImpulseEvents.Ball = ballPhysics;
		}
	}
}
