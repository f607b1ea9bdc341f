/*
 * Blows floors apart when they are completed. Once the level manager reports the game started, it
 * subscribes to OnFloorComplete on every floor in the tower's list. Each completion detaches all
 * of the floor's platforms and pushes their rigidbodies outward with two explosion forces. Each
 * platform is destroyed after a random lifetime. The ExplodeFloor overloads fill in the default
 * offset and a zero delay, and all the work runs as coroutines on this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Monetization;
using Pelrolor;

public class FloorDestroyer : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public float MinLifeTime = 1f;
    public float MaxLifeTime = 4f;
    public float MinExplosionForce = 200f;
    public float MaxExpolsionForce = 500f;
    public float ExplosionRadius = 2f;
    public float ExplosionOffset = -0.1f;
    public string ExplosionLayer = "NoCollision";

    [Header(EditorAttentionHeaders.ForWatchingPurposes)]
    public bool Initialized = false;

    void Start()
    {
        StartCoroutine(WaitAndSetup());
    }

    /// <summary>
    /// Waits first for the scene's LevelManager to exist, then for its Started flag, checking once
    /// per frame.
    /// </summary>
    protected IEnumerator WaitForGameStart()
    {
        while (LevelManager.SceneInstance == null)
        {
            yield return null;
        }
        while (!LevelManager.SceneInstance.Started)
        {
            yield return null;
        }
    }

    protected IEnumerator WaitAndSetup()
    {
        yield return StartCoroutine(WaitForGameStart());
        Tower.SceneInstance.Floors.ForEach(delegate (Floor x) {
            x.OnFloorComplete += OnFloorDestroyListener;
        });
        Initialized = true;
    }

    void OnFloorDestroyListener(Floor floor)
    {
        ExplodeFloor(floor);
    }

    public void ExplodeFloor(Floor floor)
    {
        ExplodeFloor(floor, ExplosionOffset);
    }

    public void ExplodeFloor(Floor floor, float explosionOffset)
    {
        ExplodeFloor(floor, explosionOffset, 0f);
    }

    public void ExplodeFloor(Floor floor, float explosionOffset, float delay)
    {
        StartCoroutine(ExplodeFloorWithDelay(floor, explosionOffset, delay));
    }

    IEnumerator ExplodeFloorWithDelay(Floor floor, float explosionOffset, float delay)
    {
        // A delay shorter than half a physics step counts as zero. Otherwise the delay is spent in
        // fixed steps: 0.05 s with a 0.02 s step takes three steps (0.03, 0.01, -0.01).
        if (delay >= Time.fixedDeltaTime / 2)
        {
            while (delay > 0f)
            {
                delay -= Time.fixedDeltaTime;
                yield return new WaitForFixedUpdate();
            }
        }
        floor.Destroyed = true;
        // The children are copied to a list first, because reparenting a platform while
        // enumerating the container would change the set being enumerated.
        List<Transform> platforms = new List<Transform>();
        foreach (Transform platform in floor.PlatformsContainer)
        {
            platforms.Add(platform);
        }
        foreach (Transform platform in platforms)
        {
            platform.parent = null;
            StartCoroutine(ExplodePlatform(floor.transform, platform, explosionOffset));
        }
    }

    IEnumerator ExplodePlatform(Transform floor, Transform platform, float explosionOffset)
    {
        platform.gameObject.SetLayer(ExplosionLayer);

        float lifeTime = Random.Range(MinLifeTime, MaxLifeTime);

        float explosionForce = Random.Range(MinExplosionForce, MaxExpolsionForce);
        Rigidbody platformRigid = platform.GetComponent<Rigidbody>();
        if (platformRigid != null)
        {
            platformRigid.isKinematic = false;
            Vector3 floorPosition = floor.position;
            // Two pushes are applied. The first is three quarters of the force from the floor's
            // centre with radius 1. The second is the full force from a point shifted vertically
            // by explosionOffset, below the centre for the default -0.1, with radius
            // ExplosionRadius.
            platformRigid.AddExplosionForce(explosionForce * 0.75f, floorPosition, 1);
            floorPosition.y += explosionOffset;
            platformRigid.AddExplosionForce(explosionForce, floorPosition, ExplosionRadius);
        }
        // The lifetime is counted down in fixed steps, so a 2 s lifetime at 0.02 s per step lasts
        // 100 physics steps before the platform is destroyed.
        while (lifeTime > 0)
        {
            lifeTime -= Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
        Destroy(platform.gameObject);
    }
}
