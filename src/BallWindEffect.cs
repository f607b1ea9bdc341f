/*
 * Starts and stops the ball's light trail, heavy trail and spiral particle systems from its
 * downward speed and skill state. It also spawns a push effect when a heavy-trail fall hits the
 * ground. Nothing runs until the level has started, and only then is the ground-touch listener
 * subscribed. FixedUpdate decides the three flags first, then calls Play or Stop only when a
 * system's playing state differs from its flag. The push effect is colored from the heavy trail
 * one frame after it is instantiated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BallWindEffect : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public Ball Ball;
    public BallPhysics BallPhysics;
    public BallFloorBreakerSkill FloorBreakerSkill;

    public ParticleSystem LightTrailEffect;
    public ParticleSystem HeavyTrailEffect;

    public float LightTrailStartsAtSpeed = 4;
    public float HeavyTrailStartsAtSpeed = 8;

    public bool SpawnPushEffectOnlyWhenLive;
    public GameObject PushEffectPrefab;
    public bool CopyColorToPushEffect = true;
    public bool CopyPropertiesToPushEffect = true;

    public ParticleSystem SpiralEffect;
    
    [Header(EditorAttentionHeaders.ForWatchingPurposes)]
    public bool Initialized;

    public bool LightTrailPlaying;
    public bool HeavyTrailPlaying;
    public int FloorsDropped;
    public bool SpiralPlaying;

    void Start()
    {
        StartCoroutine( WaitAndSetup() );
    }

    /// <summary>
    /// Waits first for a LevelManager instance to exist and then for it to report Started; this
    /// order avoids reading Started on a null instance.
    /// </summary>
    protected IEnumerator WaitForGameStart()
    {
        while (LevelManager.SceneInstance == null)
        {
            yield return null;
        }

        while (LevelManager.SceneInstance.Started == false)
        {
            yield return null;
        }
    }

    protected IEnumerator WaitAndSetup()
    {
        yield return StartCoroutine( WaitForGameStart() );

        BallPhysics.OnStartingTouchingGround += OnStartingTouchingGroundListener;

        Initialized = true;
    }

    void FixedUpdate()
    {
        if (Initialized == false)
        {
            return;
        }

        // Downward speed: a ball falling at 6 units per second gives 6, and a rising ball gives a
        // negative value, so only falls can start trails.
        var speed = Vector3.Dot(BallPhysics.Rigidbody.velocity, Vector3.down);

        LightTrailPlaying = speed > LightTrailStartsAtSpeed;

        // A ball that is not live can still show the light trail, but never the heavy trail or the
        // spiral.
        if (Ball.Live)
        {
            HeavyTrailPlaying = speed > HeavyTrailStartsAtSpeed;
            SpiralPlaying = FloorBreakerSkill.SkillActive;
        }
        else
        {
            HeavyTrailPlaying = SpiralPlaying = false;
        }

        if (LightTrailPlaying)
        {
            if (LightTrailEffect.isPlaying == false)
            {
                LightTrailEffect.Play(true);
            }
        }
        else
        {
            if (LightTrailEffect.isPlaying)
            {
                // StopEmitting lets existing particles finish their lifetime instead of clearing
                // them, so the trail fades out.
                LightTrailEffect.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            }
        }
        
        if (HeavyTrailPlaying)
        {
            if (HeavyTrailEffect.isPlaying == false)
            {
                HeavyTrailEffect.Play(true);
            }
        }
        else
        {
            if (HeavyTrailEffect.isPlaying)
            {
                HeavyTrailEffect.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            }
        }

        if (SpiralPlaying)
        {
            if (SpiralEffect.isPlaying == false)
            {
                SpiralEffect.Play(true);
            }
        }
        else
        {
            if (SpiralEffect.isPlaying)
            {
                SpiralEffect.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            }
        }
    }

    private void OnStartingTouchingGroundListener(BallPhysics ball)
    {
        // HeavyTrailPlaying holds the value from the latest FixedUpdate, so the ball must have
        // been falling faster than HeavyTrailStartsAtSpeed just before touching ground.
        if (HeavyTrailPlaying)
        {
            CreateWindPush();
        }
    }

    private void CreateWindPush()
    {
        bool spawn = true;
        if (SpawnPushEffectOnlyWhenLive)
        {
            spawn = Ball.Live;
        }

        if (spawn)
        {
            StartCoroutine( CreateWindPushCoroutine() );
        }
    }

    private IEnumerator CreateWindPushCoroutine()
    {
        var go = GameObject.Instantiate(PushEffectPrefab, BallPhysics.transform.position, Quaternion.identity);

        // Waits one frame after instantiating before changing the push effect's particle system.
        yield return null;

        var ps = go.GetComponent<ParticleSystem>();
        
        if (CopyColorToPushEffect)
        {
            ParticleSystem.MainModule mainModule = ps.main;
            var gradient = mainModule.startColor;
            var color = HeavyTrailEffect.main.startColor.color;
            gradient.color = color;
            mainModule.startColor = gradient;
        }

        if (CopyPropertiesToPushEffect)
        {
            // Reading .material gives the push effect its own material instance, so copying
            // properties leaves the heavy trail's shared material unchanged.
            ps.GetComponent<ParticleSystemRenderer>().material.CopyPropertiesFromMaterial(HeavyTrailEffect.GetComponent<ParticleSystemRenderer>().sharedMaterial);
        }
        ps.Play();
    }
}
