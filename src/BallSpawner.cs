/*
 * Spawns a ball in two phases. It hides the ball and drops an optional effect at once, then after
 * BallSpawnDelay seconds moves the ball to the spot and reactivates it. It then gives the ball an
 * upward StartBounceForce impulse and raises OnBallSpawned. The coroutines run on the spawner, so
 * hiding the ball does not stop them.
 */
using System.Collections;
using UnityEngine;

public class BallSpawner : MonoBehaviour
{
	public event EventWithSelf<BallSpawner> OnBallSpawned;

	[Header(EditorAttentionHeaders.EditorFilledValues)]
	public float BallSpawnDelay = 0.1f;
	public float StartBounceForce = 1;
	[Header(EditorAttentionHeaders.OptionallyEditorFilledValues)]
	public GameObject SpawnEffectPrefab; // Optional

	void Start()
	{
	}

	public void Spawn(Transform target, GameObject ballObject)
	{
		SpawnFirstPhase(target.position, ballObject);

		StartCoroutine(SpawnBallAfterTime(target, ballObject));
	}

	public void Spawn(Vector3 position, GameObject ballObject)
	{
		SpawnFirstPhase(position, ballObject);

		StartCoroutine(SpawnBallAfterTime(position, ballObject));
	}

	private void SpawnFirstPhase(Vector3 position, GameObject ballObject)
	{
		// With no delay the ball is left active, and activation still goes through the coroutine.
		if (BallSpawnDelay > 0 && ballObject.activeSelf)
		{
			ballObject.SetActive(false);
		}

		if (SpawnEffectPrefab != null)
		{
			Instantiate(SpawnEffectPrefab, position, Quaternion.identity);
		}
	}

	private IEnumerator SpawnBallAfterTime(Transform target, GameObject ballObject)
	{
		yield return StartCoroutine(WaitDelayTime());
		// The transform's position is read after the wait, so the ball appears where the target is
		// by then.
		ActivateAtPosition(target.position, ballObject);
	}

	private IEnumerator SpawnBallAfterTime(Vector3 position, GameObject ballObject)
	{
		yield return StartCoroutine(WaitDelayTime());
		ActivateAtPosition(position, ballObject);
	}

	private void ActivateAtPosition(Vector3 position, GameObject ballObject)
	{
		ballObject.transform.position = position;

		ballObject.SetActive(true);

		ballObject.GetComponent<Ball>().Physics.AddBounceForce(StartBounceForce);

		OnBallSpawned?.Invoke(this);
	}

	private IEnumerator WaitDelayTime()
	{
		if (BallSpawnDelay > 0)
		{
			float time = BallSpawnDelay;

			while (time > 0)
			{
				yield return null;

				time -= Time.deltaTime;
			}
		}
	}
}
