/*
 * Hands the level's ball physics to ImpulseEvents once the level manager exists, has started and
 * has spawned a ball.
 */
using UnityEngine;
using System.Collections;

namespace Impulse
{
	public class GameRegistration : MonoBehaviour
	{
		[Header(EditorAttentionHeaders.EditorFilledValues)]
		public ImpulseEvents ImpulseEvents;

		void Start()
		{
			StartCoroutine(WaitForBall());
		}
		
		private IEnumerator WaitForBall()
		{
			// Waits for the nested coroutine to finish, so the ball is only polled after the level
			// has started.
			yield return StartCoroutine(WaitForGameStart());
			
			while(LevelManager.SceneInstance.Ball == null)
			{
				yield return null;
			}

			ImpulseEvents.Ball = LevelManager.SceneInstance.Ball.Physics;
		}

		private IEnumerator WaitForGameStart()
		{
			// Polled every frame because the scene instance may not exist yet when this Start
			// runs.
			while(LevelManager.SceneInstance == null)
			{
				yield return null;
			}

			while(!LevelManager.SceneInstance.Started)
			{
				yield return null;
			}
		}
	}
}
