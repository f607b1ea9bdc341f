using UnityEngine;

/// <summary>
/// Counts the floors the ball drops through without touching ground. At BreakFloorAt the skill
/// turns on and the floor below loses its killers; the next landing on a play floor breaks that
/// floor. Stays idle where there is no Tower, as in the lobby.
/// </summary>
public class BallFloorBreakerSkill : MonoBehaviour
{
	public event EventWithSelf<BallFloorBreakerSkill> OnFloorBreakStart;

	[Header(EditorAttentionHeaders.EditorFilledValues)]
	public int BreakFloorAt = 3;

	[Header(EditorAttentionHeaders.ForWatchingPurposes)]
	public int FloorsDropped;
	public bool SkillActive;

	private BallPhysics BallPhysics;
	private Tower Tower;

	void Awake()
	{
		BallPhysics = GetComponent<BallPhysics>();
	}

	void Start()
	{
		BallPhysics.OnStartingTouchingGround += OnStartingTouchingGroundListener;

		// The ball is made after the tower has registered its floors, so the scene's tower (if
		// any) is already there.
		Tower = Tower.SceneInstance;

		if (Tower != null)
		{
			Tower.OnFloorCompleted += OnFloorCompletedListener;
		}
	}

	void OnDestroy()
	{
		if (Tower != null)
		{
			Tower.OnFloorCompleted -= OnFloorCompletedListener;
		}
	}

	/// <summary>
	/// Tower.CurrentFloor has already moved past the completed floor, so it indexes the floor the
	/// ball now falls toward. Killers are switched off again on each further drop while active,
	/// so a longer fall is as safe as the first one that started the skill.
	/// </summary>
	private void OnFloorCompletedListener(Floor floor)
	{
		FloorsDropped++;

		if (FloorsDropped < BreakFloorAt)
		{
			return;
		}

		SkillActive = true;

		// Past the last play floor the ball falls toward the finish floor, which has no killers.
		if (Tower.CurrentFloor < Tower.Floors.Count)
		{
			Tower.Floors[Tower.CurrentFloor].DeactivateKillers();
		}
	}

	/// <summary>
	/// Any landing starts the count again. While active, a landing on a play floor blows that
	/// floor apart and ends the skill.
	/// </summary>
	private void OnStartingTouchingGroundListener(BallPhysics ballPhysics)
	{
		FloorsDropped = 0;

		if (!SkillActive || Tower == null)
		{
			return;
		}

		Floor floor = GetLandedPlayFloor();

		if (floor == null)
		{
			return;
		}

		SkillActive = false;

		Tower.FloorDestroyer.ExplodeFloor(floor);

		OnFloorBreakStart?.Invoke(this);
	}

	/// <summary>
	/// Platform colliders sit under their floor's PlatformsContainer, so the floor is a parent of
	/// the collider the floor checker touches.
	/// </summary>
	private Floor GetLandedPlayFloor()
	{
		foreach (Collider collider in BallPhysics.FloorChecker.Colliders)
		{
			Floor floor = collider.GetComponentInParent<Floor>();

			if (floor != null && floor.PlayFloor)
			{
				return floor;
			}
		}

		return null;
	}
}
