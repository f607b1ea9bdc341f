/*
 * Builds every material, the post-process profile, the mixer, the audio clips and the prefab
 * objects the scenes instantiate, all in one constructor that Make runs through
 * EngineHost.MakeAsset. The constructor's steps depend on each other. Materials come first because
 * effects, balls and tower pieces take them. Clips come before the effects and balls that put them
 * on sources. PushEffect must exist before MakeBall hands it to BallWindEffect. The public static
 * helpers Child, AddRenderer, AddParticles and AddSound are also used by other callers. Tower
 * pieces take their sizes from the Piece constants and BallPathRadius, so their colliders line up
 * with the ball's path.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;

namespace Example
{
    /// <summary>
    /// The project's assets, made once per boot and used by every scene: materials, the
    /// post-process profile, the audio mixer and clips, and the prefabs of shared/scenes.md. A test
    /// reset drops every object, so a new boot makes a new Assets.
    /// </summary>
    public class Assets
    {
        /// <summary>Degrees of one platform piece (TowerGenerator.OnePlatformDegrees).</summary>
        public const float PieceDegrees = 11.25f;
        /// <summary>
        /// Radii from the tower axis. A piece box is 2.6 - 0.6 = 2 long and centred at (2.6 + 0.6)
        /// / 2 = 1.6, the same 1.6 at which the Bar's model sits.
        /// </summary>
        public const float PieceInnerRadius = 0.6f;
        public const float PieceOuterRadius = 2.6f;
        /// <summary>
        /// Boxes are centred half a thickness (0.05) below their origin so their top face is at y =
        /// 0. RoundPlatform and the floor's completer trigger reuse this thickness.
        /// </summary>
        public const float PieceThickness = 0.1f;
        /// <summary>
        /// Distance of the ball's path from the tower axis (LevelManager.PlayerSpawnPointInFloor z).
        /// A piece box is as wide as the piece's chord there, so neighbouring boxes meet edge to
        /// edge where the ball falls and a gap is exactly its angular width.
        /// </summary>
        public const float BallPathRadius = 1.75f;

        /// <summary>
        /// Renderers take these through sharedMaterial, so every prefab instance uses the same
        /// material object, and changing a property on one changes it for all renderers that use
        /// it.
        /// </summary>
        public Material BallMaterial, WindMaterial, SpiralMaterial, ImpulseMaterial, NoiseMaterial;
        public Material FogMaterial, TexturedFogMaterial, SkyboxMaterial, KillMaterial, EffectMaterial;
        public Material EyeMaterial, WingMaterial, HeadbandMaterial, FloorMaterial, UiMaterial;
        /// <summary>
        /// Order matters: index 0 is used by every platform piece and RoundPlatform, and index 2 by
        /// the Bar. The list holds three entries after MakeMaterials.
        /// </summary>
        public List<Material> TowerMaterials = new List<Material>();

        public PostProcessProfile Profile;
        public AudioMixer Mixer;
        /// <summary>
        /// Each clip is made by Clip at a fixed length, stereo at 44100 Hz.
        /// </summary>
        public AudioClip Music1, Music2, Bounce, HeavyBounce, Slam, Break, Wind, Spiral, Spawn;
        public AudioClip FloorComplete, LevelComplete;

        /// <summary>
        /// Each ball prefab starts from MakeBall's common setup; MakeBalls adds each one's extras.
        /// </summary>
        public GameObject Basic, Clown, Angel, Police, Hippie;
        public GameObject Platform1, Platform2, Platform3, Platform4;
        public GameObject KillPlatform1, KillPlatform2, KillPlatform3, KillPlatform4;
        public GameObject RoundPlatform, Bar, Core, Floor;
        public GameObject SpawnEffect, LevelCompleteEffect, PushEffect;

        /// <summary>Everything made here is an asset: in no scene, never woken or updated.</summary>
        public static Assets Make()
        {
            // The constructor is private, so this lambda is the only path that builds an Assets.
            return EngineHost.MakeAsset(() => new Assets());
        }

        Assets()
        {
            // The order is needed because later steps read fields that earlier steps fill:
            // materials, then clips, then effects (PushEffect), then balls and tower pieces.
            MakeMaterials();
            MakeProfile();
            MakeAudio();
            MakeEffects();
            MakeBalls();
            MakeTowerPieces();
        }

        void MakeMaterials()
        {
            // Ball and Spiral also get a white _EmissionColor; the others keep their shader's
            // default emission.
            BallMaterial = NewMaterial("Ball", "Standard", Color.white);
            BallMaterial.SetColor("_EmissionColor", Color.white);
            WindMaterial = NewMaterial("Wind", "Particles/Standard Unlit", new Color(1f, 1f, 1f, 0.5f));
            SpiralMaterial = NewMaterial("Spiral", "Particles/Standard Unlit", Color.white);
            SpiralMaterial.SetColor("_EmissionColor", Color.white);
            ImpulseMaterial = NewMaterial("Impulse", "Custom/Impulse", Color.white);
            NoiseMaterial = NewMaterial("Noise", "Custom/Noise", Color.white);
            NoiseMaterial.SetFloat("_NoiseSpeed", 1f);
            NoiseMaterial.SetFloat("_Use4Dimensions", 1f);
            FogMaterial = NewMaterial("Fog", "Hidden/Fog", new Color(0.1f, 0.1f, 0.2f, 1f));
            TexturedFogMaterial = NewMaterial("TexturedFog", "Hidden/TexturedFog", Color.white);
            SkyboxMaterial = NewMaterial("Skybox", "Skybox/Gradient", Color.white);
            SkyboxMaterial.SetColor("_Color1", new Color(0.2f, 0.3f, 0.6f, 1f));
            SkyboxMaterial.SetColor("_Color2", new Color(0.05f, 0.05f, 0.15f, 1f));
            TowerMaterials.Add(NewMaterial("Tower1", "Custom/Tower", new Color(0.9f, 0.5f, 0.2f, 1f)));
            TowerMaterials.Add(NewMaterial("Tower2", "Custom/Tower", new Color(0.2f, 0.6f, 0.9f, 1f)));
            TowerMaterials.Add(NewMaterial("Tower3", "Custom/Tower", new Color(0.9f, 0.9f, 0.9f, 1f)));
            KillMaterial = NewMaterial("Kill", "Custom/Tower", new Color(0.9f, 0.1f, 0.1f, 1f));
            EffectMaterial = NewMaterial("Effect", "Particles/Standard Unlit", Color.white);
            EyeMaterial = NewMaterial("Eye", "Standard", Color.black);
            WingMaterial = NewMaterial("Wing", "Standard", Color.white);
            HeadbandMaterial = NewMaterial("Headband", "Standard", new Color(0.8f, 0.3f, 0.8f, 1f));
            FloorMaterial = NewMaterial("LobbyFloor", "Standard", new Color(0.3f, 0.3f, 0.3f, 1f));
            UiMaterial = NewMaterial("Ui", "UI/Default", Color.white);
        }

        static Material NewMaterial(string name, string shader, Color color)
        {
            // The shader is looked up by its name string, so each name used in MakeMaterials must
            // match a shader the project includes.
            Material material = new Material(Shader.Find(shader));
            material.name = name;
            // Material.color writes the shader's main colour property, so each material starts
            // tinted with the colour passed in.
            material.color = color;
            return material;
        }

        void MakeProfile()
        {
            // The profile is created in memory as a ScriptableObject instance and is not saved as
            // an asset file. Only Bloom and Vignette are added; all their other settings keep
            // their defaults.
            Profile = ScriptableObject.CreateInstance<PostProcessProfile>();
            Profile.name = "PostProcessProfile";
            Bloom bloom = Profile.AddSettings<Bloom>();
            bloom.enabled.value = true;
            Vignette vignette = Profile.AddSettings<Vignette>();
            vignette.enabled.value = true;
            vignette.color.value = Color.black;
        }

        void MakeAudio()
        {
            Mixer = new AudioMixer();
            Mixer.name = "Mixer";
            Mixer.SetFloat("Volume", 0f);
            Music1 = Clip("Music1", 30f);
            Music2 = Clip("Music2", 40f);
            Bounce = Clip("Bounce", 0.2f);
            HeavyBounce = Clip("HeavyBounce", 0.6f);
            Slam = Clip("Slam", 0.5f);
            Break = Clip("Break", 0.8f);
            Wind = Clip("Wind", 1f);
            Spiral = Clip("Spiral", 1f);
            Spawn = Clip("Spawn", 0.8f);
            FloorComplete = Clip("FloorComplete", 0.3f);
            LevelComplete = Clip("LevelComplete", 1.5f);
        }

        static AudioClip Clip(string name, float seconds)
        {
            const int frequency = 44100;
            // Sample count per channel is seconds × 44100, truncated: Music1 gets 30 × 44100 =
            // 1,323,000 samples, Bounce 0.2 × 44100 = 8820. The last argument false makes a
            // non-streamed clip, and no sample data is written into it here.
            return AudioClip.Create(name, (int)(seconds * frequency), 2, frequency, false);
        }

        // Objects ------------------------------------------------------------------------------

        public static GameObject Child(string name, Transform parent)
        {
            // Same as the three-argument form with the child at its parent's origin.
            return Child(name, parent, Vector3.zero);
        }

        public static GameObject Child(string name, Transform parent, Vector3 localPosition)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                // worldPositionStays false keeps the new object's local values, so localPosition
                // below is measured in the parent's space, scale included. With a null parent the
                // object stays at the root and localPosition is its world position.
                go.transform.SetParent(parent, false);
            }
            go.transform.localPosition = localPosition;
            return go;
        }

        public static MeshRenderer AddRenderer(GameObject go, Material material)
        {
            // The material is assigned, not copied, so every renderer built here shares it.
            MeshRenderer renderer = go.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = material;
            return renderer;
        }

        /// <summary>A particle system with its renderer, set up through Unity's main module.</summary>
        public static ParticleSystem AddParticles(GameObject go, Material material, float duration, bool loop,
            bool playOnAwake, ParticleSystemStopAction stopAction)
        {
            ParticleSystem particles = go.AddComponent<ParticleSystem>();
            // MainModule is a view onto the system, so setting its properties changes the particle
            // system directly even though it is held in a local.
            ParticleSystem.MainModule main = particles.main;
            main.duration = duration;
            main.loop = loop;
            main.playOnAwake = playOnAwake;
            main.stopAction = stopAction;
            // Particles start white, so their colour comes from the material passed in.
            main.startColor = new ParticleSystem.MinMaxGradient(Color.white);
            // The existing renderer is reused if there is one, else one is added, so the object
            // ends up with a single renderer carrying the material.
            ParticleSystemRenderer renderer = go.GetComponent<ParticleSystemRenderer>();
            if (renderer == null)
            {
                renderer = go.AddComponent<ParticleSystemRenderer>();
            }
            renderer.sharedMaterial = material;
            return particles;
        }

        public static AudioSource AddSound(GameObject go, AudioClip clip, bool loop = false, float volume = 1f)
        {
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            // Sources never start by themselves; the sound plays only when a script starts it.
            source.playOnAwake = false;
            source.loop = loop;
            source.volume = volume;
            return source;
        }

        // Effects ------------------------------------------------------------------------------

        void MakeEffects()
        {
            // Spawn effect: removed once its 0.5 s particles have disabled EffectRoot and its sound
            // (0.8 s, outlasting them) has finished.
            SpawnEffect = new GameObject("SpawnEffect");
            // BallSpawnEffect receives both the timeline and EffectRoot, which are wired after
            // they are built.
            BallSpawnEffect spawnEffect = SpawnEffect.AddComponent<BallSpawnEffect>();
            AudioSourceTimeLine timeLine = SpawnEffect.AddComponent<AudioSourceTimeLine>();
            AudioSource spawnSound = AddSound(SpawnEffect, Spawn);
            // The timeline has one entry: the spawn sound at start time 0.
            timeLine.TimeLineElements = new List<AudioSourceTimeLine.TimeLineElementStruct>
            {
                new AudioSourceTimeLine.TimeLineElementStruct { AudioSource = spawnSound, StartTime = 0f, EndTime = 0f },
            };
            GameObject effectRoot = Child("EffectRoot", SpawnEffect.transform);
            AddParticles(effectRoot, EffectMaterial, 0.5f, false, true, ParticleSystemStopAction.Disable);
            spawnEffect.AudioSourceTimeLine = timeLine;
            spawnEffect.EffectRoot = effectRoot;

            LevelCompleteEffect = new GameObject("LevelCompleteEffect");
            // With StopAction.Destroy, an instance of this prefab removes itself once its 2 s of
            // particles have finished.
            AddParticles(LevelCompleteEffect, EffectMaterial, 2f, false, true, ParticleSystemStopAction.Destroy);

            PushEffect = new GameObject("PushEffect");
            // PushEffect uses the wind material and lasts 0.5 s before destroying itself; MakeBall
            // hands this prefab to each ball's BallWindEffect.
            AddParticles(PushEffect, WindMaterial, 0.5f, false, true, ParticleSystemStopAction.Destroy);
        }

        // Balls --------------------------------------------------------------------------------

        void MakeBalls()
        {
            // Basic is the plain ball, with only MakeBall's setup.
            Basic = MakeBall("Basic");

            Clown = MakeBall("Clown");
            ClownBehaviour clown = Clown.AddComponent<ClownBehaviour>();
            // Find relies on MakeBall naming its model child "Model"; renaming that child would
            // leave clownModel null.
            Transform clownModel = Clown.transform.Find("Model");
            clown.ModelRoot = clownModel.gameObject;
            // The eyes are children of the model, which is scaled 0.5, so (0.08, 0.08, -0.22)
            // lands at (0.04, 0.04, -0.11) from the ball centre. Their 0.06 scale becomes 0.03 in
            // world terms.
            clown.RightEye = Child("RightEye", clownModel, new Vector3(0.08f, 0.08f, -0.22f));
            clown.LeftEye = Child("LeftEye", clownModel, new Vector3(-0.08f, 0.08f, -0.22f));
            foreach (GameObject eye in new[] { clown.RightEye, clown.LeftEye })
            {
                eye.transform.localScale = new Vector3(0.06f, 0.06f, 0.03f);
                AddRenderer(eye, EyeMaterial);
            }

            Angel = MakeBall("Angel");
            AngelBehaviour angel = Angel.AddComponent<AngelBehaviour>();
            angel.Ball = Angel.GetComponent<Ball>();
            // The wings hang from the unscaled root, not the model, so their offset is in world
            // units.
            GameObject wings = Child("Wings", Angel.transform, new Vector3(0f, 0.1f, 0.15f));
            AddRenderer(wings, WingMaterial);
            angel.WingTransform = wings.transform;
            // Three empty transforms serve as poses, pitched 0, -40 and +40 degrees about local X.
            // They have no renderer, only a rotation.
            angel.NoSpeedWingTransform = WingPose("WingPoseRest", Angel.transform, 0f);
            angel.MaxUpSpeedWingTransform = WingPose("WingPoseUp", Angel.transform, -40f);
            angel.MaxDownSpeedWingTransform = WingPose("WingPoseDown", Angel.transform, 40f);

            Police = MakeBall("Police");
            PoliceBehaviour police = Police.AddComponent<PoliceBehaviour>();
            police.Ball = Police.GetComponent<Ball>();
            // The police ball reuses the BallSpeedGlow that MakeBall already added.
            police.SpeedGlow = Police.GetComponent<BallSpeedGlow>();
            GameObject electricity = Child("Electricity", Police.transform);
            ElectricityEffectHelper electricityHelper = electricity.AddComponent<ElectricityEffectHelper>();
            // Unlike the trails, the electricity loops and plays on awake, so it runs as soon as
            // an instance is active.
            electricityHelper.ParticleSystem = AddParticles(electricity, EffectMaterial, 1f, true, true, ParticleSystemStopAction.None);

            Hippie = MakeBall("Hippie");
            // The headband sits 0.15 above the centre and is flattened to 0.52 × 0.06 × 0.52, just
            // wider than the 0.5 diameter of the 0.25-radius collider.
            GameObject headband = Child("Headband", Hippie.transform, new Vector3(0f, 0.15f, 0f));
            headband.transform.localScale = new Vector3(0.52f, 0.06f, 0.52f);
            AddRenderer(headband, HeadbandMaterial);
            headband.AddComponent<HippieHeadband>().Ball = Hippie.GetComponent<Ball>();
        }

        static Transform WingPose(string name, Transform parent, float pitch)
        {
            GameObject pose = Child(name, parent);
            pose.transform.localRotation = Quaternion.Euler(pitch, 0f, 0f);
            return pose.transform;
        }

        GameObject MakeBall(string name)
        {
            GameObject root = new GameObject(name);
            // GameRunner.FindBall finds a ball outside a level by this tag, so every ball prefab
            // carries it.
            root.tag = "Player";

            // The ball only moves up and down; the tower turns under it.
            Rigidbody body = root.AddComponent<Rigidbody>();
            body.mass = 1f;
            body.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ
                | RigidbodyConstraints.FreezeRotation;
            SphereCollider sphere = root.AddComponent<SphereCollider>();
            // The checkers below are placed from this 0.25 radius, so changing it means moving
            // them too.
            sphere.radius = 0.25f;

            Ball ball = root.AddComponent<Ball>();
            BallPhysics physics = root.AddComponent<BallPhysics>();
            BallFloorBreakerSkill skill = root.AddComponent<BallFloorBreakerSkill>();
            BallColorer colorer = root.AddComponent<BallColorer>();
            BallSpeedGlow glow = root.AddComponent<BallSpeedGlow>();
            BallWindEffect wind = root.AddComponent<BallWindEffect>();
            BallSounds sounds = root.AddComponent<BallSounds>();

            // Checkers: the floor one under the ball, the wall ones at its sides, none seeing the
            // ball's own collider.
            ColliderChecker floorChecker = Child("FloorChecker", root.transform).AddComponent<ColliderChecker>();
            // The floor box is centred on the sphere's lowest point (y = -0.25) and is 0.15 tall,
            // reaching 0.075 above and below it. It overlaps the sphere, hence the ignore list.
            floorChecker.Center = new Vector3(0f, -0.25f, 0f);
            floorChecker.Size = new Vector3(0.25f, 0.15f, 0.25f);
            floorChecker.CollidersToIgnore = new List<Collider> { sphere };
            // Each side box is centred on the sphere's side at x = ±0.25 and is 0.1 thick, so it
            // spans 0.2 to 0.3 from the centre.
            ColliderChecker rightChecker = Child("RightChecker", root.transform, new Vector3(0.25f, 0f, 0f)).AddComponent<ColliderChecker>();
            rightChecker.Size = new Vector3(0.1f, 0.2f, 0.2f);
            rightChecker.CollidersToIgnore = new List<Collider> { sphere };
            ColliderChecker leftChecker = Child("LeftChecker", root.transform, new Vector3(-0.25f, 0f, 0f)).AddComponent<ColliderChecker>();
            leftChecker.Size = new Vector3(0.1f, 0.2f, 0.2f);
            leftChecker.CollidersToIgnore = new List<Collider> { sphere };

            GameObject model = Child("Model", root.transform);
            model.transform.localScale = Vector3.one * 0.5f;
            MeshRenderer modelRenderer = AddRenderer(model, BallMaterial);

            // Both lights are handed to BallSpeedGlow; they differ only in range (2 vs 3) and
            // intensity (1 vs 2).
            Light light = Child("Light", root.transform).AddComponent<Light>();
            light.range = 2f;
            light.intensity = 1f;
            Light hdrLight = Child("HdrLight", root.transform).AddComponent<Light>();
            hdrLight.range = 3f;
            hdrLight.intensity = 2f;

            // All three systems loop but do not play on awake, so they stay idle until something
            // plays them. The same instances are passed to both BallSpeedGlow and BallWindEffect
            // below.
            ParticleSystem lightTrail = AddParticles(Child("LightTrail", root.transform), WindMaterial, 1f, true, false, ParticleSystemStopAction.None);
            ParticleSystem heavyTrail = AddParticles(Child("HeavyTrail", root.transform), WindMaterial, 1f, true, false, ParticleSystemStopAction.None);
            ParticleSystem spiral = AddParticles(Child("Spiral", root.transform), SpiralMaterial, 1f, true, false, ParticleSystemStopAction.None);

            Transform soundRoot = Child("Sounds", root.transform).transform;

            // References are assigned directly. The skill goes to Ball, BallWindEffect and
            // BallSounds, and the trail and spiral systems are shared between glow and wind.
            ball.Physics = physics;
            ball.FloorBreakerSkill = skill;

            physics.Rigidbody = body;
            physics.SphereCollider = sphere;
            physics.FloorChecker = floorChecker;
            physics.RightSideChecker = rightChecker;
            physics.LeftSideChecker = leftChecker;
            physics.BounceAnimationType = BallPhysics.BounceAnimTypeEnum.ForceBased;
            physics.BounceProgressionType = BallPhysics.BounceAnimProgressionEnum.Linear;

            skill.BreakFloorAt = 3;

            colorer.Material = BallMaterial;
            colorer.WindMaterial = WindMaterial;
            colorer.SpiralMaterial = SpiralMaterial;
            colorer.SpeedGlow = glow;

            glow.Ball = ball;
            glow.BallPhysics = physics;
            glow.BallRenderer = modelRenderer;
            glow.Light = light;
            glow.HdrLight = hdrLight;
            glow.ImpulseMaterial = ImpulseMaterial;
            glow.ImpulseMaterialColorProperty = "_Color";
            glow.SpiralEffect = new List<ParticleSystem> { spiral };
            glow.LightWindEffect = lightTrail;
            glow.HeavyWindEffect = heavyTrail;

            wind.Ball = ball;
            wind.BallPhysics = physics;
            wind.FloorBreakerSkill = skill;
            wind.LightTrailEffect = lightTrail;
            wind.HeavyTrailEffect = heavyTrail;
            wind.PushEffectPrefab = PushEffect;
            wind.SpiralEffect = spiral;

            sounds.Ball = physics;
            sounds.FloorBreakerSkill = skill;
            sounds.WindEffect = wind;
            // Three Bounce sources and two HeavyBounce sources are separate AudioSources on their
            // own children, each holding the same clip.
            sounds.LightSounds = new List<AudioSource>
            {
                AddSound(Child("LightSound1", soundRoot), Bounce),
                AddSound(Child("LightSound2", soundRoot), Bounce),
                AddSound(Child("LightSound3", soundRoot), Bounce),
            };
            sounds.HeavySounds = new List<AudioSource>
            {
                AddSound(Child("HeavySound1", soundRoot), HeavyBounce),
                AddSound(Child("HeavySound2", soundRoot), HeavyBounce),
            };
            sounds.GroundSlamSound = AddSound(Child("GroundSlamSound", soundRoot), Slam);
            sounds.GroundBreakSound = AddSound(Child("GroundBreakSound", soundRoot), Break);
            // Only SpeedSound and SpiralSound loop (third argument true); all the others are
            // one-shot.
            sounds.SpeedSound = AddSound(Child("SpeedSound", soundRoot), Wind, true);
            sounds.SpiralSound = AddSound(Child("SpiralSound", soundRoot), Spiral, true);

            return root;
        }

        // Tower pieces -------------------------------------------------------------------------

        void MakeTowerPieces()
        {
            // The number is how many adjacent pieces the platform has; the kill variants use the
            // same geometry with KillMaterial and a Killer on each piece.
            Platform1 = MakePlatform("Platform1", 1, false);
            Platform2 = MakePlatform("Platform2", 2, false);
            Platform3 = MakePlatform("Platform3", 3, false);
            Platform4 = MakePlatform("Platform4", 4, false);
            KillPlatform1 = MakePlatform("KillPlatform1", 1, true);
            KillPlatform2 = MakePlatform("KillPlatform2", 2, true);
            KillPlatform3 = MakePlatform("KillPlatform3", 3, true);
            KillPlatform4 = MakePlatform("KillPlatform4", 4, true);

            RoundPlatform = new GameObject("RoundPlatform");
            BoxCollider round = RoundPlatform.AddComponent<BoxCollider>();
            // 6 × 0.1 × 6, centred 0.05 down, so its top is at y = 0 like the piece tops, and it
            // reaches 3 from the axis, past the pieces' 2.6.
            round.size = new Vector3(6f, PieceThickness, 6f);
            round.center = new Vector3(0f, -PieceThickness / 2f, 0f);
            AddRenderer(RoundPlatform, TowerMaterials[0]);

            Bar = new GameObject("Bar");
            // A thin spoke under the ring; TowerGenerator turns bars by their angle - 90, so the
            // spoke runs along +X.
            GameObject barModel = Child("Model", Bar.transform, new Vector3(1.6f, -0.15f, 0f));
            barModel.transform.localScale = new Vector3(2f, 0.05f, 0.05f);
            AddRenderer(barModel, TowerMaterials[2]);

            Core = new GameObject("Core");
            Core.transform.localScale = new Vector3(1f, 2f, 1f);
            // RendererNoiseMaterial gets the Core's own renderer and slot 0, which holds the
            // shared NoiseMaterial.
            RendererNoiseMaterial coreNoise = Core.AddComponent<RendererNoiseMaterial>();
            coreNoise.Renderer = AddRenderer(Core, NoiseMaterial);
            coreNoise.MaterialIndex = 0;

            Floor = new GameObject("Floor");
            Floor floor = Floor.AddComponent<Floor>();
            floor.PlatformsContainer = Child("Platforms", Floor.transform).transform;
            // The completer sits 0.5 below the floor's origin with the same 6 × 6 footprint as
            // RoundPlatform. It is a trigger, so the ball passes through it and FloorCompleter is
            // told which floor it belongs to.
            GameObject completer = Child("Completer", Floor.transform, new Vector3(0f, -0.5f, 0f));
            BoxCollider trigger = completer.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.size = new Vector3(6f, PieceThickness, 6f);
            completer.AddComponent<FloorCompleter>().Floor = floor;
        }

        /// <summary>
        /// Piece i spans yaw -i*11.25 to -(i+1)*11.25 degrees from -Z, radius 0.6 to 2.6, top at
        /// y = 0; it is one box turned to its mid-angle, centred between the radii.
        /// </summary>
        GameObject MakePlatform(string name, int pieces, bool kill)
        {
            GameObject root = new GameObject(name);
            // The kinematic body on the root makes the piece colliders one compound collider that
            // moves with the transform and is not pushed by physics.
            root.AddComponent<Rigidbody>().isKinematic = true;

            // width = 2 × 1.75 × sin(5.625°) ≈ 0.343, the chord of one piece at the ball's radius;
            // length = 2 and middle = 1.6.
            float width = 2f * BallPathRadius * Mathf.Sin(PieceDegrees / 2f * Mathf.Deg2Rad);
            float length = PieceOuterRadius - PieceInnerRadius;
            float middle = (PieceOuterRadius + PieceInnerRadius) / 2f;
            for (int i = 0; i < pieces; i++)
            {
                // Piece i is turned to its mid-angle -(i + 0.5) × 11.25. For i = 0 that is
                // -5.625°, so back × 1.6 becomes about (0.157, 0, -1.592), and the box sits there,
                // 0.05 down.
                Quaternion yaw = Quaternion.Euler(0f, -(i + 0.5f) * PieceDegrees, 0f);
                GameObject piece = Child("Piece" + i, root.transform, yaw * Vector3.back * middle + Vector3.down * (PieceThickness / 2f));
                piece.transform.localRotation = yaw;
                // The box's local z runs radially from 0.6 to 2.6. Its width is fixed, so
                // neighbours' edges cross at radius 1.75: inside that radius they overlap, and
                // outside it a wedge-shaped gap opens between them.
                piece.AddComponent<BoxCollider>().size = new Vector3(width, PieceThickness, length);
                AddRenderer(piece, kill ? KillMaterial : TowerMaterials[0]);
                if (kill)
                {
                    piece.AddComponent<Killer>();
                }
            }
            return root;
        }
    }
}
