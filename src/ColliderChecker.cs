/*
 * On each physics step, reports whether any collider other than the ignored ones overlaps a box
 * placed in this object's local space, and lists those colliders. Center and Size set the box in
 * local units, and it is drawn as a green wire gizmo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ColliderChecker : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Vector3 Center = Vector3.zero;
    public Vector3 Size = Vector3.one;
    public List<Collider> CollidersToIgnore = new List<Collider>();

    public List<Collider> Colliders = new List<Collider>();
    
    public bool Touching { get; private set; }

    void Start()
    {
        
    }

    void FixedUpdate()
    {
        UpdateCollisions();
    }

    private void UpdateCollisions()
    {
        // Touching and Colliders are reset on every step, so they describe only the latest
        // FixedUpdate.
        Touching = false;

        Colliders.Clear();
        // OverlapBox takes half extents, scaled by the lossy scale only, since the rotation is
        // passed separately; a mirrored axis may give negative components.
        var cols = Physics.OverlapBox(transform.TransformPoint(Center), Vector3.Scale(Size / 2, transform.lossyScale), transform.rotation);
        if (cols.Length == 0)
        {
            return;
        }

        var touchingCols = cols.ToList();
        touchingCols.RemoveAll(x => CollidersToIgnore.Contains(x));

        Touching = touchingCols.Count != 0;
        if (Touching)
        {
            Colliders.AddRange(touchingCols);
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(transform.TransformPoint(Center), transform.TransformVector(Size));
    }
}
