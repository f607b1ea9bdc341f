/*
 * Holds one tower floor's state. Complete raises OnFloorComplete at most once. DeactivateKillers
 * switches off every IKiller under PlatformsContainer, also only once. SetColliders turns all
 * colliders below the floor on or off together.
 */
using UnityEngine;

public class Floor : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Transform PlatformsContainer;

    [Header(EditorAttentionHeaders.ForWatchingPurposes)]
    public bool PlayFloor;
    public bool Completed;
    public bool Destroyed;

    public bool KillerActive = true;

    public event EventWithSelf<Floor> OnFloorComplete;

    void Start()
    {
    }

    void Update()
    {
    }

    public void Complete()
    {
        // This guard keeps listeners from seeing the same floor twice, even if several triggers
        // fire.
        if (!Completed)
        {
            Completed = true;
            OnFloorComplete?.Invoke(this);
        }
    }

    public void DeactivateKillers()
    {
        if (!KillerActive)
        {
            return;
        }
        IKiller[] Killers = PlatformsContainer.GetComponentsInChildren<IKiller>();
        foreach (IKiller killer in Killers)
        {
            killer.Active = false;
        }
        KillerActive = false;
    }

    public void SetColliders(bool state)
    {
        Collider[] Colliders = GetComponentsInChildren<Collider>();
        foreach (Collider collider in Colliders)
        {
            collider.enabled = state;
        }
    }
}
