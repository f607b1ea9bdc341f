/*
 * Global resource holder built on the singleton base. Awake sets the process-wide Json.NET
 * defaults and loads ScriptableObject data from Resources. Start then marks the manager
 * Initialized. Reading Instance when none exists creates one first.
 */
using Pelrolor;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

public class ResourceManager : MonoBehaviourSingletonBase<ResourceManager>
{
    [Header(EditorAttentionHeaders.ForWatchingPurposes)]
    [SerializeField]
    private bool _Initialized;

    /// <summary>
    /// Singleton
    /// </summary>
    public new static ResourceManager Instance
    {
        get
        {
            // Creates the manager on first access, so callers need not place it in a scene.
            if (InstanceBase == null)
            {
                Instantiate("ResourceManager");
            }
            return InstanceBase;
        }
    }

    public bool Initialized { get => _Initialized; protected set => _Initialized = value; }

    // Data files
    public ColorSetsData ColorSetsData { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        // Skips JSON and data setup when the base has marked this instance for destruction.
        if (InDestroying)
        {
            return;
        }

        // Setup default json serializer settings
        SetUpJson();

        // Load data files
        SetUpDataFiles();
    }

    private void Start()
    {
        Initialized = true;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    private void SetUpDataFiles()
    {
        // Loaded from a Resources asset named ColorSetsData; if no asset of that type is found,
        // Resources.Load returns null.
        ColorSetsData = LoadDataFile<ColorSetsData>(nameof(ColorSetsData));
    }

    private T LoadDataFile<T>(string name) where T : ScriptableObject
    {
        return Resources.Load<T>(name);
    }

    public static void SetUpJson()
    {
        // Replace makes deserialization build new objects and collections instead of merging into
        // values that a constructor already filled.
        var settingsGeneric = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        // Add string enum converter
        settingsGeneric.Converters.Add(new StringEnumConverter());

        // Add unity colors editor save converter
        settingsGeneric.Converters.Add(new ColorConverter());

        // Set default converters
        JsonConvert.DefaultSettings = () => settingsGeneric;
    }
}
