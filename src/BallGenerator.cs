using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes a copy of the ball prefab that BallsDataManager's current choice names: the one chosen
/// ball, or a random ball of the chosen group.
/// </summary>
public class BallGenerator : MonoBehaviour
{
	[Header(EditorAttentionHeaders.ForWatchingPurposes)]
	public bool Initialized;

	void Start()
	{
		StartCoroutine(WaitForBallsData());
	}

	/// <summary>
	/// Yields until the balls data exists and has loaded its choice.
	/// </summary>
	private IEnumerator WaitForBallsData()
	{
		while (BallsDataManager.Instance == null)
		{
			yield return null;
		}

		while (!BallsDataManager.Instance.Initialized)
		{
			yield return null;
		}

		Initialized = true;
	}

	/// <summary>
	/// Instantiates the chosen prefab where the prefab stands; callers move and spawn it.
	/// </summary>
	public GameObject Generate()
	{
		BallData data = GetChosenData();

		return Instantiate(data.Prefab);
	}

	private BallData GetChosenData()
	{
		BallsDataManager manager = BallsDataManager.Instance;

		if (manager.SpecificSelection)
		{
			return manager.GetData(manager.Selection, manager.SpecificSelectionIndex);
		}

		return GetGroup(manager).GetRandom();
	}

	/// <summary>
	/// Progress balls count only once unlocked; All is the defaults followed by those.
	/// </summary>
	private List<BallData> GetGroup(BallsDataManager manager)
	{
		switch (manager.Selection)
		{
			case BallsDataManager.SelectionEnum.Default:
				return manager.DefaultBallsData;

			case BallsDataManager.SelectionEnum.Progress:
				return manager.GetProgressBalls();

			default:
				List<BallData> all = new List<BallData>(manager.DefaultBallsData);
				all.AddRange(manager.GetProgressBalls());
				return all;
		}
	}
}
