/*
 * Kills any IKillable found on a colliding object or its parents by calling Die, but only while
 * Active is true; Active is switched on in Start.
 */
using UnityEngine;

public class Killer : MonoBehaviour, IKiller
{
    public bool Active { get; set; }

    void Start()
    {
        Active = true;
    }

    public void Kill(IKillable killable)
    {
        if (Active == false)
        {
            return;
        }

        if (killable != null)
        {
            killable.Die();
        }
    }


    void OnCollisionEnter(Collision collision)
    {
        IKillable killable = collision.collider.GetComponentInParent<IKillable>();

        Kill(killable);

    }
}
