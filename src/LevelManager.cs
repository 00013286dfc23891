using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Loads the levels: replaces the level instance, builds its tile grid and puts its pieces on their
/// tiles.
/// </summary>
public class LevelManager : Singleton<LevelManager>
{
    public delegate void LevelHandler(Level_ScriptableObject level_scriptable);
    public delegate void InteractableInitializedHandler(InteractableBase interactable, Tile tile, bool was_initialized);

    public event LevelHandler LevelStartedLoading;
    public event LevelHandler LevelLoaded;
    public event LevelHandler LateLevelLoaded;
    /// <summary>
    /// True when a piece is placed on a tile, false when it leaves the board.
    /// </summary>
    public event InteractableInitializedHandler InteractableInitialized;

    public List<Zone_ScriptableObject> zones;

    public Level_ScriptableObject currentLoadedLevel { get; private set; }
    /// <summary>
    /// x = zMax, y = xMax, z = zMin, w = xMin.
    /// </summary>
    public Vector4 currentLevelBounds { get; private set; }
    public bool isCurrentLevelOnboarding => currentLoadedLevel && currentLoadedLevel.linkedZone.IsOnBoarding();
    /// <summary>
    /// Terrain tiles indexed [x, z] by their map coordinates; cells without one are null.
    /// </summary>
    public Tile[,] tiles { get; private set; }

    private readonly Dictionary<Vector2Int, Tile> _obstacleTiles = new();
    private GameObject _levelInstance;
    private OnBoardingInterface _onBoardingInterface;

    public void CallInteractableInitialized(InteractableBase interactable, Tile tile, bool was_initialized)
    {
        InteractableInitialized?.Invoke(interactable, tile, was_initialized);
    }

    public Zone_ScriptableObject GetZone(int zone_index) => zones.Find(zone => zone.zoneIndex == zone_index);

    public bool DoesZoneExist(int zone_index) => GetZone(zone_index) != null;

    public Tile GetTerrainTile(Vector2Int coordinates) =>
        coordinates.x >= 0 && coordinates.y >= 0 && coordinates.x < tiles.GetLength(0) && coordinates.y < tiles.GetLength(1)
            ? tiles[coordinates.x, coordinates.y] : null;

    public Tile GetObstacleTile(Vector2Int coordinates) => _obstacleTiles.GetValueOrDefault(coordinates);

    public IEnumerable<Tile> GetTileNeighbours(Tile tile)
    {
        foreach (Vector2Int offset in new[] { Vector2Int.up, Vector2Int.right, Vector2Int.down, Vector2Int.left })
        {
            Tile neighbour = GetTerrainTile(tile.mapCoordinates + offset);
            if (neighbour) yield return neighbour;
        }
    }

    /// <summary>
    /// The nearest tile that can receive an interactable and holds none, or null.
    /// </summary>
    public Tile GetClosestTileAvailable(Vector3 position) => tiles.Cast<Tile>()
        .Where(tile => tile && tile.canReceiveInteractable && !tile.interactable)
        .OrderBy(tile => Vector3.Distance(position, tile.interactablePosition)).FirstOrDefault();

    /// <summary>
    /// Loads the first level of the zone; a failed zone reloads itself this way.
    /// </summary>
    public void LoadNextLevel(int zone_index)
    {
        StartCoroutine(LoadLevel(GetZone(zone_index).levels[0]));
    }

    private IEnumerator LoadLevel(Level_ScriptableObject level)
    {
        LevelStartedLoading?.Invoke(level);

        // The wait is the minimum time the loading screen stays.
        Transition transition = Singleton<GameManager>.Instance.gameSettings.newLevelTransition;
        Singleton<TransitionManager>.Instance.FadeToLoadingScreen(transition.fadeInDuration);
        yield return new WaitForSeconds(transition.fadeInDuration + transition.waitDuration);

        if (_onBoardingInterface) _onBoardingInterface.RemoveCallbacks();
        if (_levelInstance) Destroy(_levelInstance);

        // The new spawn points register in OnEnable, inside Instantiate.
        Singleton<CrewManager>.Instance.UnregisterAllSpawnPoints();
        _levelInstance = Instantiate(level.levelPrefab);
        currentLoadedLevel = level;
        BuildGrid();

        // Pieces inside another piece (craft slots, sub-tasks) belong to it and get no tile.
        foreach (InteractableBase interactable in _levelInstance.GetComponentsInChildren<InteractableBase>())
        {
            Tile tile = GetTerrainTile(ToMapCoordinates(interactable.transform.position));
            Transform parent = interactable.transform.parent;
            if (tile && !(parent && parent.GetComponentInParent<InteractableBase>()))
                interactable.InitializeFromTile(tile);
        }

        Singleton<GameManager>.Instance.currentZoneIndex = level.linkedZone.zoneIndex;

        _onBoardingInterface = _levelInstance.GetComponentInChildren<OnBoardingInterface>(true);
        if (_onBoardingInterface) _onBoardingInterface.Initialize();

        // Saved before LevelLoaded adds the zone's landing score, which a continued game adds again.
        if (!isCurrentLevelOnboarding) Singleton<SaveManager>.Instance.Save();

        LevelLoaded?.Invoke(level);
        LateLevelLoaded?.Invoke(level);
    }

    private void BuildGrid()
    {
        _obstacleTiles.Clear();
        List<Tile> terrain_tiles = new();

        foreach (Tile tile in _levelInstance.GetComponentsInChildren<Tile>())
        {
            tile.mapCoordinates = ToMapCoordinates(tile.transform.position);
            if (tile.isObstacle) _obstacleTiles[tile.mapCoordinates] = tile;
            else terrain_tiles.Add(tile);
        }

        int x_max = terrain_tiles.Max(tile => tile.mapCoordinates.x);
        int z_max = terrain_tiles.Max(tile => tile.mapCoordinates.y);
        tiles = new Tile[x_max + 1, z_max + 1];
        foreach (Tile tile in terrain_tiles) tiles[tile.mapCoordinates.x, tile.mapCoordinates.y] = tile;

        currentLevelBounds = new Vector4(z_max, x_max,
            terrain_tiles.Min(tile => tile.mapCoordinates.y), terrain_tiles.Min(tile => tile.mapCoordinates.x));
    }

    private static Vector2Int ToMapCoordinates(Vector3 position) =>
        new(Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.z));

    /// <summary>
    /// A continued game loads the saved zone; a level chosen in the menu loads as is; otherwise the
    /// first onboarding zone when onboarding is on, else the first normal zone.
    /// </summary>
    private void BootstrapManager_OnLoadFinalized(Level_ScriptableObject level_scriptable, bool continue_game)
    {
        if (continue_game)
        {
            Singleton<SaveManager>.Instance.LoadGameplayData();
            LoadNextLevel(Singleton<SaveManager>.Instance.LoadZoneIndex());
        }
        else if (level_scriptable)
        {
            StartCoroutine(LoadLevel(level_scriptable));
        }
        else
        {
            LoadNextLevel(zones.Where(zone => zone.IsOnBoarding() == Singleton<BootstrapManager>.Instance.useOnBoarding)
                .Min(zone => zone.zoneIndex));
        }
    }

    private void Start()
    {
        Singleton<BootstrapManager>.Instance.LoadFinalized += BootstrapManager_OnLoadFinalized;
    }
}
