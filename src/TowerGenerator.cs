/*
 * Builds a procedural ring tower once the level is assembled: a start floor on top, a level-scaled
 * number of play floors going downward, and a finish floor at the bottom, each with a scaled core.
 * Every play floor is a ring of pieces split into gaps and platforms. Each platform is cut into
 * runs of default and kill pieces, the runs are laid from prefabs of up to four pieces, and bars
 * are spread over the platform. Floor count, gap sizes and run sizes ease from start values to
 * later values by GameManager.Level. CurrentFloor and the core alternation flag are shared state
 * advanced as floors are built, so build order matters. After the first play floor fixes
 * TowerStartAngle, the whole tower is turned to cancel it and Generated is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TowerGenerator : MonoBehaviour
{
    /// <summary>
    /// Homogeneous gives every core the same width; Jagged alternates between two widths from one
    /// core to the next, in build order.
    /// </summary>
    public enum CoreTypeEnum : int
    {
        Homogeneous = 0,
        Jagged = 1,
    };

    private enum PlatformTypeEnum : int
    {
        Default = 0,
        Kill = 1,
    };

    /// <summary>
    /// One run of same-type pieces inside a platform; Size counts pieces of OnePlatformDegrees
    /// each.
    /// </summary>
    private struct PlatformInfoStruct
    {
        public int Size;
        public PlatformTypeEnum Type;
    }

    /// <summary>
    /// Pairs a prefab with how many pieces it spans; the lookups in BuildPlatformFromPrefabs expect
    /// sizes 1 to 4 in each list.
    /// </summary>
    private struct PlatformPieceStruct
    {
        public GameObject PlatformPrefab;
        public int PieceSize;
    }

    [Header(EditorAttentionHeaders.EditorFilledValues)]

    public GameObject Platform1;
    public GameObject Platform2;
    public GameObject Platform3;
    public GameObject Platform4;
    public GameObject RoundPlatform;
    public GameObject KillPlatform1;
    public GameObject KillPlatform2;
    public GameObject KillPlatform3;
    public GameObject KillPlatform4;
    public GameObject Bar;
    public GameObject Core;
    public GameObject Floor;
    public Tower Tower;
    public List<Material> MaterialChoices = new List<Material>();

    [Header(EditorAttentionHeaders.ForWatchingAndEditor)]

    public int MinFloorCount = 10;
    public int MaxFloorCount = 40;
    /// <summary>
    /// Level at which the after-introduction easing reaches its end values; progress is
    /// GameManager.Level divided by this, capped at 1.
    /// </summary>
    public long MaxFloorCountAtLevel = 500;
    public int FloorCountAfterIntroduction = 20;
    /// <summary>
    /// Levels up to and including this count use the introduction easing for floor count and gap
    /// sizes.
    /// </summary>
    public long IntroductionLevels = 20;

    [Header("Floors")]

    public float FloorHeight = 2;
    /// <summary>
    /// With 11.25 degrees, a ring holds (int)(360 / 11.25) = 32 pieces.
    /// </summary>
    public float OnePlatformDegrees = 11.25f;
    /// <summary>
    /// Spacing of bars, both around round floors (360 / 22.5 = 16 bars) and along platforms.
    /// </summary>
    public float BarForEachDegrees = 22.5f;
    public int MinPlatformSizeAtStart = 3;
    public int MinPlatformSize = 1;
    public int MinDefaultSubPlatformSizeAtStart = 3;
    public int MinDefaultSubPlatformSize = 1;
    public int MaxKillSubPlatformSizeAtStart = 3;
    /// <summary>
    /// The value -1 lets kill runs ease toward a whole ring's piece count instead of a fixed cap.
    /// </summary>
    public int MaxKillSubPlatformSize = -1;

    [Header("Gaps")]

    public int MinGapSizeAtStart = 4;
    public int MinGapSizeAfterIntroduction = 3;
    public int MinGapSize = 2;
    public int MaxGapSizeAtStart = 7;
    public int MaxGapSizeAfterIntroduction = 5;
    public int MaxGapSize = 4;

    public float MinCoreWidth = 0.5f;
    public float MaxCoreWidth = 1;
    /// <summary>
    /// Chance from 0 to 1 that a random pick, off the first play floor, yields a kill piece.
    /// </summary>
    public float KillPlatformChance = 0.33f;

    [Header(EditorAttentionHeaders.ForWatchingPurposes)]

    public int Floors = 20; //Makes you able to see the floor count in editor
    private List<PlatformPieceStruct> PlatformPrefabs = new List<PlatformPieceStruct>();
    private List<PlatformPieceStruct> KillPlatformPrefabs = new List<PlatformPieceStruct>();
    /// <summary>
    /// Widths are chosen once per tower; AlternatingCoreWidth is set and used only on Jagged
    /// towers, on every other core.
    /// </summary>
    private float CoreWidth = 1;
    private float AlternatingCoreWidth = 1;
    /// <summary>
    /// Index of the next play floor to build; it is 0 during the first BuildFloor call, which is
    /// why only that floor sets TowerStartAngle and gets no kill pieces.
    /// </summary>
    public int CurrentFloor = 0;
    public bool TowerStartAngleSet = false;
    /// <summary>
    /// Local yaw picked on the first play floor; Start cancels it by rotating the tower to
    /// -TowerStartAngle.
    /// </summary>
    public float TowerStartAngle = 0;

    /// <summary>
    /// Inactive, material-adjusted copy of Bar used as the template for every bar clone.
    /// </summary>
    private GameObject AdjustedBarPrefab;
    private CoreTypeEnum CoreType;
    /// <summary>
    /// Flipped after each core on Jagged towers so that core widths alternate.
    /// </summary>
    private bool AlternativeCoreTurn;

    public static TowerGenerator SceneInstance { get; private set; }

    /// <summary>
    /// Set only after the floors, finish floor and rotation are all done, so other components can
    /// poll it.
    /// </summary>
    public bool Generated { get; private set; }

    private void Awake()
    {
        // Registered in Awake so the instance is reachable before any Start runs.
        SceneInstance = this;
    }

    // Start is called before the first frame update
    IEnumerator Start()
    {
        //Wait until it is assembled
        while(!LevelAssembler.SceneInstance.Assembled)
            yield return null;

        // Core type and widths must be chosen before BuildStart, whose core is the first to use
        // them.
        SetUpGenerationRules();

        // Prefab lists and the bar template must exist before any platform or bar is built.
        SetUpPrefabs();

        //The floor the tower starts at
        BuildStart();

        //Get random floor count and generate that amount of floors
        Floors = GetFloorCount();
        // Each call builds the floor at CurrentFloor and then increments it, so floors 0 to Floors
        // - 1 are stacked downward.
        for(int i = Floors; i > 0; i--)
            BuildFloor();

        //The floor at the end of the tower
        BuildFinish();

        //Update tower
        Tower.CurrentFloor = 0;
        Tower.FloorCount = Floors;
        // Turning the tower by -TowerStartAngle cancels the yaw picked on the first play floor.
        transform.rotation = Quaternion.Euler(0, -TowerStartAngle, 0);

        Generated = true;
    }

    private void SetUpGenerationRules()
    {
        // CoreType comes from EnumInfo's list through GetRandom; the width comes from Random.Range
        // over MinCoreWidth to MaxCoreWidth.
        CoreType = new EnumInfo<CoreTypeEnum>().GetOriginalList().GetRandom();
        CoreWidth = UnityEngine.Random.Range(MinCoreWidth, MaxCoreWidth);
        if (CoreType == CoreTypeEnum.Jagged)
        {
            AlternatingCoreWidth = UnityEngine.Random.Range(MinCoreWidth, MaxCoreWidth);
        }
    }

    /// <summary>
    /// Fills both lookup lists with sizes 1 to 4 and prepares the bar template; Start calls it
    /// before building anything.
    /// </summary>
    private void SetUpPrefabs()
    {
        //Set up the default list
        PlatformPieceStruct item = new PlatformPieceStruct();
        item.PieceSize = 1;
        item.PlatformPrefab = Platform1;
        PlatformPrefabs.Add(item);
        item = new PlatformPieceStruct();
        item.PieceSize = 2;
        item.PlatformPrefab = Platform2;
        PlatformPrefabs.Add(item);
        item = new PlatformPieceStruct();
        item.PieceSize = 3;
        item.PlatformPrefab = Platform3;
        PlatformPrefabs.Add(item);
        item = new PlatformPieceStruct();
        item.PieceSize = 4;
        item.PlatformPrefab = Platform4;
        PlatformPrefabs.Add(item);

        //Set up the kill platform list
        item = new PlatformPieceStruct();
        item.PieceSize = 1;
        item.PlatformPrefab = KillPlatform1;
        KillPlatformPrefabs.Add(item);
        item = new PlatformPieceStruct();
        item.PieceSize = 2;
        item.PlatformPrefab = KillPlatform2;
        KillPlatformPrefabs.Add(item);
        item = new PlatformPieceStruct();
        item.PieceSize = 3;
        item.PlatformPrefab = KillPlatform3;
        KillPlatformPrefabs.Add(item);
        item = new PlatformPieceStruct();
        item.PieceSize = 4;
        item.PlatformPrefab = KillPlatform4;
        KillPlatformPrefabs.Add(item);

        //Replace the material of the bar prefabs
        AdjustedBarPrefab = Instantiate(Bar);
        if (MaterialChoices.Count > 0)
        {
            AdjustedBarPrefab.GetComponentInChildren<MeshRenderer>().material = MaterialChoices.GetRandom();
        }
        AdjustedBarPrefab.SetActive(false);
    }

    /// <summary>
    /// Lays out one play ring: a random start angle, a leading gap, then alternating platforms and
    /// gaps toward lower angles until the ring's pieces are used, so the space back to the start
    /// angle is at least the first gap.
    /// </summary>
    private void BuildFloor()
    {
        GameObject floorObject = BuildFloorObject();

        Vector3 pos = Vector3.zero;
        // Play floor n sits n * FloorHeight below the tower origin; the start floor is one
        // FloorHeight above it.
        pos.y = -(CurrentFloor * FloorHeight);
        floorObject.transform.localPosition = pos;

        Floor floor = floorObject.GetComponent<Floor>();
        floor.PlayFloor = true;

        BuildCore(floorObject.transform);

        // Pieces per ring, 32 for 11.25 degrees; every size below is counted in pieces.
        int maxPieces = (int)(360 / OnePlatformDegrees);

        int startingPos = UnityEngine.Random.Range(0, 360);
        float startingAngle = startingPos;
        int minFirstGapAmount = GetRandomGapSize();
        int usedPieces = minFirstGapAmount;
        // Angles decrease as pieces are used: the first platform starts minFirstGapAmount pieces
        // below startingPos.
        startingAngle = startingPos - (usedPieces * OnePlatformDegrees);

        while (usedPieces < maxPieces)
        {

            // The platform size lower bound eases from MinPlatformSizeAtStart to MinPlatformSize
            // over MaxFloorCountAtLevel levels and never exceeds the pieces left; the integer
            // Random.Range upper bound is exclusive, so at level 0 with 20 pieces left the size is
            // 3 to 19, and with 1 piece left Range(1, 1) returns 1.
            int remainingPieces = maxPieces - usedPieces;
            int remainingPiecesAfterMinGap = maxPieces - minFirstGapAmount;
            // A platform never reaches past the end of the ring; since usedPieces already
            // includes the first gap, the first term never binds.
            int maxPiecesForPlatform = Mathf.Min(remainingPiecesAfterMinGap, remainingPieces);

            //Ease the difference between min an max platform sizes
            int platformSize = UnityEngine.Random.Range(Mathf.Min(Mathf.RoundToInt(Mathf.Lerp(MinPlatformSizeAtStart, MinPlatformSize, GetLevelProgress(MaxFloorCountAtLevel))), maxPiecesForPlatform), maxPiecesForPlatform);

            //Generate platform
            BuildPlatform(platformSize, startingAngle, floor.PlatformsContainer);
            usedPieces += platformSize;

            // Only the first platform of floor 0 fixes the start angle: a platform of up to 4
            // pieces is aimed at its middle, a longer one two pieces in from a randomly chosen
            // end. Example: 3 pieces starting at 100 degrees give 100 - 16.875 = 83.125.
            if (!TowerStartAngleSet && CurrentFloor == 0)
            {
                float wholePlatformDegrees = platformSize * OnePlatformDegrees;

                if (platformSize <= 4)
                {
                    TowerStartAngle = startingAngle - wholePlatformDegrees / 2;
                }
                else
                {
                    float edgeOffset = OnePlatformDegrees * 2;
                    if (UnityEngine.Random.Range(0, 2) == 0)
                    {
                        TowerStartAngle = startingAngle - edgeOffset;
                    }
                    else
                    {
                        TowerStartAngle = startingAngle - wholePlatformDegrees + edgeOffset;
                    }
                }

                TowerStartAngleSet = true;
            }

            //Puts a random gap
            int gapSize = GetRandomGapSize();
            usedPieces += gapSize;
            startingAngle = startingPos - (usedPieces * OnePlatformDegrees);
        }

        // Advanced after building so the next call places its floor one step lower.
        CurrentFloor++;
    }

    private GameObject BuildFloorObject()
    {
        return BuildFloorObject(CurrentFloor);
    }

    private GameObject BuildFloorObject(int floor)
    {
        return BuildFloorObject($"Floor{floor}");
    }

    /// <summary>
    /// Every floor object is parented to this tower at local zero; callers then set its height.
    /// </summary>
    private GameObject BuildFloorObject(string name)
    {
        GameObject floorObject = Instantiate(Floor, transform);
        floorObject.name = name;
        floorObject.transform.localPosition = Vector3.zero;
        return floorObject;
    }

    private void BuildStart()
    {
        GameObject floorObject = BuildFloorObject("StartFloor");

        Vector3 pos = Vector3.zero;
        pos.y += FloorHeight;
        floorObject.transform.localPosition = pos;

        BuildCore(floorObject.transform);
        BuildRoundPlatform(floorObject.transform);
    }

    private void BuildFinish()
    {
        GameObject floorObject = BuildFloorObject("FinishFloor");

        Vector3 pos = Vector3.zero;
        // Directly below the last play floor: with 20 floors, floor 19 sits at -19 * FloorHeight
        // and the finish floor at -20 * FloorHeight.
        pos.y -= Floors * FloorHeight;
        floorObject.transform.localPosition = pos;

        BuildCore(floorObject.transform);
        BuildRoundPlatform(floorObject.transform);
    }

    private void BuildCore()
    {
        BuildCore(CurrentFloor * FloorHeight);
    }

    private void BuildCore(float heightPosition)
    {
        BuildCore(new Vector3(0, heightPosition, 0));
    }

    private void BuildCore(Vector3 position)
    {
        BuildCore(position, transform);
    }

    private void BuildCore(Transform transform)
    {
        BuildCore(Vector3.zero, transform);
    }

    /// <summary>
    /// The width applies to x and z only, keeping the prefab's height. On Jagged towers the flag
    /// flips after each core, so the start, play and finish floors alternate between CoreWidth and
    /// AlternatingCoreWidth in build order.
    /// </summary>
    private void BuildCore(Vector3 localPosition, Transform transform)
    {
        GameObject core = Instantiate(Core, transform);
        core.transform.localPosition = localPosition;

        float coreWidth = CoreWidth;
        if (AlternativeCoreTurn)
        {
            coreWidth = AlternatingCoreWidth;
        }
        Vector3 scale = core.transform.localScale;
        scale.x = scale.z = coreWidth;
        core.transform.localScale = scale;

        if(CoreType == CoreTypeEnum.Jagged )
        {
            AlternativeCoreTurn = !AlternativeCoreTurn;
        }
    }

    private void BuildBar(float angle)
    {
        BuildBar(CurrentFloor * FloorHeight, angle);
    }

    private void BuildBar(float heightPosition, float angle)
    {
        BuildBar(new Vector3(0, heightPosition, 0), angle);
    }

    private void BuildBar(Vector3 position, float angle)
    {
        BuildBar(position, angle, transform);
    }

    private void BuildBar(float angle, Transform transform)
    {
        BuildBar(Vector3.zero, angle, transform);
    }

    /// <summary>
    /// Clones the inactive template under the given parent and activates the clone at the given
    /// local yaw.
    /// </summary>
    private void BuildBar(Vector3 localPosition, float angle, Transform transform)
    {
        GameObject barObject = Instantiate(AdjustedBarPrefab, transform);
        barObject.transform.localPosition = localPosition;
        barObject.transform.localRotation = Quaternion.Euler(0, angle, 0);
        barObject.SetActive(true);
    }

    private void BuildBars(float heightPosition)
    {
        BuildBars(new Vector3(0, heightPosition, 0));
    }

    private void BuildBars(Vector3 position)
    {
        BuildBars(position, transform);
    }

    private void BuildBars(Transform transform)
    {
        BuildBars(Vector3.zero, transform);
    }

    /// <summary>
    /// Spreads (int)(360 / BarForEachDegrees) bars evenly from a random yaw; with 22.5 that is 16
    /// bars, 22.5 degrees apart.
    /// </summary>
    private void BuildBars(Vector3 localPosition, Transform transform)
    {
        int barsAmount = (int)(360 / BarForEachDegrees);
        float stepAngle = 360f / barsAmount;
        float angle = UnityEngine.Random.Range(0f, 360);

        for (int i = barsAmount; i > 0; i--)
        {
            BuildBar(localPosition, angle, transform);
            angle += stepAngle;
        }
    }

    /// <summary>
    /// Splits a platform of the given piece count into runs of default and kill pieces, builds
    /// those runs from startingAngle toward lower angles, then adds bars over the whole platform.
    /// </summary>
    private void BuildPlatform(int pieces, float startingAngle, Transform transform)
    {
        List<PlatformInfoStruct> contents = new List<PlatformInfoStruct>();
        PlatformInfoStruct current = new PlatformInfoStruct();
        int maxPieces = (int)(360 / OnePlatformDegrees);

        // Easing by level: the minimum default run shrinks from MinDefaultSubPlatformSizeAtStart
        // to MinDefaultSubPlatformSize while the kill cap grows from
        // MaxKillSubPlatformSizeAtStart. Example at level 250 of 500: ease is 0.5, the default
        // minimum is Lerp(3, 1) = 2, and the kill cap is Lerp(3, 32) = 17.5, which RoundToInt
        // takes to the even 18.
        float ease = GetLevelProgress(MaxFloorCountAtLevel);
        int minDefaultSubPlatformSize = Mathf.RoundToInt(Mathf.Lerp(MinDefaultSubPlatformSizeAtStart, MinDefaultSubPlatformSize, ease));
        int maxKillSubPlatformSize = MaxKillSubPlatformSize;
        if (MaxKillSubPlatformSize == -1)
            maxKillSubPlatformSize = maxPieces;
        int maxKillSubPlatformSizeRounded = Mathf.RoundToInt(Mathf.Lerp(MaxKillSubPlatformSizeAtStart, maxKillSubPlatformSize, ease));

        int type = UnityEngine.Random.Range(0, 2);
        if(type == 0)
        {
            // Random runs: each step picks a type and a size. A step of the same type as the
            // current run is merged into it, and a change of type closes the run into contents.
            int index = 0;
            bool first = true;
            while (index < pieces)
            {
                int remainingPieces = pieces - index;

                PlatformTypeEnum platformType = GetRandomPlatformType();
                // A kill run already at the cap forces a default step, which keeps kill runs from
                // growing past maxKillSubPlatformSizeRounded.
                if(!first && current.Type == PlatformTypeEnum.Kill && current.Size >= maxKillSubPlatformSizeRounded)
                {
                    platformType = PlatformTypeEnum.Default;
                }

                int min = 1;
                int max = remainingPieces;
                switch(platformType)
                {
                    case PlatformTypeEnum.Default:
                        min = minDefaultSubPlatformSize;
                        break;
                    // A new kill run may take up to the cap; a continued one takes only what the
                    // cap leaves after current.Size.
                    case PlatformTypeEnum.Kill:
                        if(first || current.Type != PlatformTypeEnum.Kill)
                        {
                            max = maxKillSubPlatformSizeRounded;
                        }
                        else if(current.Type == PlatformTypeEnum.Kill)
                        {
                            max = maxKillSubPlatformSizeRounded - current.Size;
                        }
                        break;
                }

                // Clamping both bounds to the pieces left makes the last step end exactly at
                // pieces, and the exclusive Range bound is why max + 1 is used. Example: with 6
                // pieces, a default step of 3, then a kill step with cap 3, the kill step takes 1
                // to 3.
                min = Mathf.Min(min, remainingPieces);
                max = Mathf.Min(max, remainingPieces);

                int subPlatformSize = UnityEngine.Random.Range(min, max + 1);

                if(first)
                {
                    current = new PlatformInfoStruct();
                    current.Size = subPlatformSize;
                    current.Type = platformType;
                    first = false;
                }
                else
                {
                    if(current.Type == platformType)
                    {
                        current.Size += subPlatformSize;
                    }
                    else
                    {
                        contents.Add(current);
                        current = new PlatformInfoStruct();
                        current.Size = subPlatformSize;
                        current.Type = platformType;
                    }
                }

                index += subPlatformSize;
            }
            contents.Add(current);
        }
        else if(type == 1)
        {
            // Repeating pair: a default run of defaultSize and a kill run of killSize alternate
            // until the pieces are used, with the last run cut short to fit. minCombined is the
            // smallest pair, the default minimum plus one kill piece.
            int min = minDefaultSubPlatformSize;
            int minPlus = 1;
            int minCombined = min + minPlus;
            int max = Mathf.Max(min, maxKillSubPlatformSizeRounded) + maxKillSubPlatformSizeRounded;

            PlatformTypeEnum firstSubPlatformType = GetRandomPlatformType();

            // Too short for a pair: the whole platform becomes one run, and it is a kill run only
            // if it fits under the kill cap.
            if (pieces < minCombined)
            {
                if (firstSubPlatformType == PlatformTypeEnum.Kill && maxKillSubPlatformSizeRounded < pieces)
                {
                    firstSubPlatformType = PlatformTypeEnum.Default;
                }
                current = new PlatformInfoStruct();
                current.Size = pieces;
                current.Type = firstSubPlatformType;
                contents.Add(current);
            }
            else
            {
                int cappedMax = Mathf.Min(max, pieces);
                // Example: 10 pieces, default minimum 3, kill cap 3 give max 6 and minCombined 4;
                // a total of 5 has 5 / 2 = 2 below 3, so defaultSize is 3 and killSize 2, laid as
                // default 3, kill 2, default 3, kill 2 when the first type is default.
                int finalSize = UnityEngine.Random.Range(minCombined, cappedMax + 1);

                // An odd total's extra piece goes randomly to one side, unless the default side
                // was already raised to min. Example: total 7, min 3 gives 3 and 3, then one side
                // gains the extra piece.
                int remainder = finalSize % 2;
                if (finalSize / 2 < min)
                    remainder = 0;
                int defaultSize = Mathf.Max(finalSize / 2, min);
                int killSize = finalSize - defaultSize - remainder;

                if (remainder > 0)
                {
                    if (UnityEngine.Random.value >= 0.5f)
                    {
                        defaultSize++;
                    }
                    else
                    {
                        killSize++;
                    }
                }

                int index = 0;
                bool first = true;
                while (index < pieces)
                {
                    PlatformTypeEnum platformType;
                    if (first)
                    {
                        platformType = firstSubPlatformType;
                        first = false;
                    }
                    else
                    {
                        // Off floor 0, the excluding overload always returns the other type, so
                        // runs strictly alternate; on floor 0 every run is default.
                        platformType = GetRandomPlatformType(current.Type);
                    }
                    current = new PlatformInfoStruct();
                    current.Type = platformType;
                    int subPlatformSize = 0;
                    switch (platformType)
                    {
                        case PlatformTypeEnum.Default:
                            subPlatformSize = defaultSize;
                            break;
                        case PlatformTypeEnum.Kill:
                            subPlatformSize = killSize;
                            break;
                    }
                    // Clipping to the pieces left makes the last run end the loop.
                    subPlatformSize = Mathf.Min(pieces - index, subPlatformSize);
                    current.Size = subPlatformSize;
                    contents.Add(current);

                    index += subPlatformSize;
                }
            }

        }
        else if(type == 2)
        {
            int min = Mathf.Min(minDefaultSubPlatformSize, maxKillSubPlatformSizeRounded);
            int max = Mathf.Max(minDefaultSubPlatformSize, maxKillSubPlatformSizeRounded);

            int maxForPlatform = UnityEngine.Random.Range(min, max + 1);
            int count = Mathf.CeilToInt((float)pieces / maxForPlatform);
            int remainder = pieces % count;

            int index = 0;
            bool first = true;
            while (index < count)
            {
                int subPlatformSize = maxForPlatform;

                if(remainder > 0)
                {
                    float currentProgress = (float)remainder / (count - index);
                    if (currentProgress == 1 || currentProgress >= UnityEngine.Random.value)
                    {
                        subPlatformSize++;
                        remainder--;
                    }
                }

                PlatformTypeEnum platformType = GetRandomPlatformType();
                if(first)
                {
                    current = new PlatformInfoStruct();
                    current.Size = subPlatformSize;
                    current.Type = platformType;
                    first = false;
                }
                else
                {
                    if (current.Type == platformType)
                    {
                        current.Size += subPlatformSize;
                    }
                    else
                    {
                        contents.Add(current);
                        current = new PlatformInfoStruct();
                        current.Size = subPlatformSize;
                        current.Type = platformType;
                    }
                }

                index++;
            }
            contents.Add(current);
        }

        BuildSubPlatforms(contents, startingAngle, transform);

        // Bars are centred over the platform: floor(platform degrees / BarForEachDegrees) bars, at
        // least one, spaced BarForEachDegrees apart, with a fixed -90 degree yaw added. Example: 3
        // pieces span 33.75 degrees, giving one bar at 33.75 % 22.5 / 2 + 11.25 = 16.875 degrees
        // below startingAngle, the platform's middle; 4 pieces give two bars, at 11.25 and 33.75
        // below it.
        float wholePlatformDegrees = pieces * OnePlatformDegrees;
        int spikes = Mathf.FloorToInt(wholePlatformDegrees / BarForEachDegrees);
        int barCount = Mathf.Max(1, spikes);
        float angle = (wholePlatformDegrees % BarForEachDegrees) / 2;
        if (spikes > 0)
            angle += BarForEachDegrees / 2;
        float barAngle = startingAngle - angle - 90;

        for (int i = barCount; i > 0; i--)
        {
            BuildBar(barAngle, transform);

            barAngle -= BarForEachDegrees;
        }
    }

    /// <summary>
    /// Runs are laid back to back: each starts where the previous one ended, Size *
    /// OnePlatformDegrees lower.
    /// </summary>
    private void BuildSubPlatforms(List<PlatformInfoStruct> content, float startingAngle, Transform transform)
    {
        float currentStartingAngle = startingAngle;

        foreach(PlatformInfoStruct info in content)
        {
            BuildSubPlatform(info, currentStartingAngle, transform);
            currentStartingAngle -= info.Size * OnePlatformDegrees;
        }
    }

    private void BuildSubPlatform(PlatformInfoStruct info, float startingAngle, Transform transform)
    {
        BuildSubPlatform(info, startingAngle, Vector3.zero, transform);
    }

    private void BuildSubPlatform(PlatformInfoStruct info, float startingAngle, Vector3 localPosition, Transform transform)
    {
        switch(info.Type)
        {
            case PlatformTypeEnum.Default:
                BuildDefaultSubPlatform(info.Size, startingAngle, localPosition, transform);
                break;

            case PlatformTypeEnum.Kill:
                BuildKillSubPlatform(info.Size, startingAngle, localPosition, transform);
                break;
        }
    }

    private void BuildDefaultSubPlatform(int pieces, float startingAngle, Transform transform)
    {
        BuildDefaultSubPlatform(pieces, startingAngle, Vector3.zero, transform);
    }

    private void BuildDefaultSubPlatform(int pieces, float startingAngle, Vector3 localPosition, Transform transform)
    {
        BuildPlatformFromPrefabs(pieces, startingAngle, localPosition, transform, PlatformPrefabs);
    }

    private void BuildKillSubPlatform(int pieces, float startingAngle, Transform transform)
    {
        BuildKillSubPlatform(pieces, startingAngle, Vector3.zero, transform);
    }

    private void BuildKillSubPlatform(int pieces, float startingAngle, Vector3 localPosition, Transform transform)
    {
        BuildPlatformFromPrefabs(pieces, startingAngle, localPosition, transform, KillPlatformPrefabs);
    }

    /// <summary>
    /// Covers a run with 4-piece prefabs and one final prefab of the leftover size, each placed 4
    /// pieces lower than the one before. Example: 7 pieces use a 4-piece prefab at startingAngle
    /// and a 3-piece prefab 45 degrees below it; 8 pieces use two 4-piece prefabs.
    /// </summary>
    private void BuildPlatformFromPrefabs(int pieces, float startingAngle, Vector3 localPosition, Transform transform, List<PlatformPieceStruct> prefabs)
    {
        int remainingPieces = pieces;
        float currentAngle = startingAngle;
        int maxPieces = 4;
        while (remainingPieces > 0)
        {
            GameObject prefab = Platform1;
            switch (remainingPieces)
            {
                case 1:
                    prefab = prefabs.Find(x => x.PieceSize == 1).PlatformPrefab;
                    break;

                case 2:
                    prefab = prefabs.Find(x => x.PieceSize == 2).PlatformPrefab;
                    break;

                case 3:
                    prefab = prefabs.Find(x => x.PieceSize == 3).PlatformPrefab;
                    break;

                default:
                    prefab = prefabs.Find(x => x.PieceSize == 4).PlatformPrefab;
                    break;
            }

            Transform currentTransform = Instantiate(prefab, transform).transform;
            currentTransform.localPosition = localPosition;
            currentTransform.localRotation = Quaternion.Euler(0, currentAngle, 0);

            remainingPieces = Mathf.Max(0, remainingPieces - maxPieces);
            currentAngle -= maxPieces * OnePlatformDegrees;
        }
    }

    /// <summary>
    /// The first play floor never gets kill pieces; elsewhere Kill comes with probability
    /// KillPlatformChance, tested against Random.value.
    /// </summary>
    private PlatformTypeEnum GetRandomPlatformType()
    {
        if (CurrentFloor == 0)
            return PlatformTypeEnum.Default;

        if (!(KillPlatformChance > UnityEngine.Random.value))
            return PlatformTypeEnum.Default;

        return PlatformTypeEnum.Kill;
    }

    /// <summary>
    /// Returns the type opposite to excluded, or Default on floor 0, with no random draw.
    /// </summary>
    private PlatformTypeEnum GetRandomPlatformType(PlatformTypeEnum excluded)
    {
        if (CurrentFloor == 0)
            return PlatformTypeEnum.Default;

        bool tryKillPlatform = false;
        switch(excluded)
        {
            case PlatformTypeEnum.Default:
                tryKillPlatform = true;
                break;

            case PlatformTypeEnum.Kill:
                tryKillPlatform = false;
                break;
        }

        if (!tryKillPlatform)
            return PlatformTypeEnum.Default;

        return PlatformTypeEnum.Kill;
    }

    private void BuildRoundPlatform(float heightPosition)
    {
        BuildRoundPlatform(new Vector3(0, heightPosition, 0));
    }

    private void BuildRoundPlatform(Vector3 position)
    {
        Instantiate(RoundPlatform, position, Quaternion.identity, transform);
    }

    private void BuildRoundPlatform(Transform transform)
    {
        BuildRoundPlatform(Vector3.zero, transform);
    }

    /// <summary>
    /// Adds the round platform and a full ring of bars under the given parent; BuildStart and
    /// BuildFinish use it with their floor objects.
    /// </summary>
    private void BuildRoundPlatform(Vector3 localPosition, Transform transform)
    {
        GameObject platform = Instantiate(RoundPlatform, transform);
        platform.transform.localPosition = localPosition;
        BuildBars(transform);
    }

    /// <summary>
    /// Gap size in pieces, inclusive at both bounds. During the introduction the bounds ease by
    /// level / IntroductionLevels; after it they ease by level / MaxFloorCountAtLevel from the
    /// after-introduction values, so progress there still counts from level 0. Example: level 10
    /// gives Lerp(4, 3, 0.5) = 3.5, rounded to the even 4, and Lerp(7, 5, 0.5) = 6, so 4 to 6;
    /// level 100 gives ease 0.2 and bounds 3 and 5.
    /// </summary>
    private int GetRandomGapSize()
    {
        long level = GameManager.Level;

        float ease = 0;
        int minRange = 0;
        int maxRange = 0;
        if (level <= IntroductionLevels)
        {
            ease = GetLevelProgress(IntroductionLevels);
            minRange = Mathf.RoundToInt(Mathf.Lerp(MinGapSizeAtStart, MinGapSizeAfterIntroduction, ease));
            maxRange = Mathf.RoundToInt(Mathf.Lerp(MaxGapSizeAtStart, MaxGapSizeAfterIntroduction, ease));
        }
        else
        {
            ease = GetLevelProgress(MaxFloorCountAtLevel);
            minRange = Mathf.RoundToInt(Mathf.Lerp(MinGapSizeAfterIntroduction, MinGapSize, ease));
            maxRange = Mathf.RoundToInt(Mathf.Lerp(MaxGapSizeAfterIntroduction, MaxGapSize, ease));
        }

        return UnityEngine.Random.Range(minRange, maxRange + 1);
    }

    /// <summary>
    /// Floor count eases the same way as gap sizes. Example: level 10 gives Lerp(10, 20, 0.5) = 15
    /// floors, level 250 gives Lerp(20, 40, 0.5) = 30, and level 500 or above gives 40.
    /// </summary>
    private int GetFloorCount()
    {
        long level = GameManager.Level;

        float ease = 0;
        if (level <= IntroductionLevels)
        {
            ease = GetLevelProgress(IntroductionLevels);
            return Mathf.RoundToInt(Mathf.Lerp(MinFloorCount, FloorCountAfterIntroduction, ease));
        }
        else
        {
            ease = GetLevelProgress(MaxFloorCountAtLevel);
            return Mathf.RoundToInt(Mathf.Lerp(FloorCountAfterIntroduction, MaxFloorCount, ease));
        }
    }

    /// <summary>
    /// Level as a fraction of maxLevel, capped at 1; Mathf.Lerp also clamps its argument at 0.
    /// </summary>
    private float GetLevelProgress(long maxLevel)
    {
        return Mathf.Min((float)GameManager.Level / maxLevel, 1);
    }
}
