// The host example (a stand-in for Unity's editor, scenes and player input, not part of the game): the level prefabs built in code.
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using Pathfinding;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Rendering.Universal;
using static HostAssets;
using static HostUI;

/// <summary>
/// The prefabs: ordinary objects kept under an inactive holder that survives scene loads. Level
/// prefabs are small tile grids, cell X,Z at world (X, 0, Z), with their pieces, spawn points and a
/// cinematic shot. Missing art is an empty placeholder object.
/// </summary>
public static class HostLevels
{
    /// <summary>
    /// Transform of the inactive "Prefabs" object. Everything under it is inactive in the hierarchy
    /// and serves as a template.
    /// </summary>
    public static Transform holder;
    public static InteractableGhostResource ghostResourcePrefab;
    public static InteractableDroppedResource droppedResourcePrefab;
    public static PoolableAudioSource audioSourcePrefab;
    public static NewCrewEntryInterface crewEntryPrefab;
    public static NewInteractableEntryInterface interactableEntryPrefab;
    public static OnBoardingInterface onBoardingInterface;

    /// <summary>
    /// Expects HostAssets.Build to have run, since it reads berry, seed, crew, zones, kinds and
    /// gameSettings.
    /// </summary>
    public static void Build()
    {
        // Made inactive and kept across scene loads, so the templates neither run as live objects
        // nor disappear when a scene changes.
        GameObject prefabs = Go("Prefabs", null, default, false);
        Object.DontDestroyOnLoad(prefabs);
        holder = prefabs.transform;

        // Each resource gets an empty visuals object named "Visual_<name>", such as "Visual_Wood".
        foreach (Resource_ScriptableObject resource in new[] { berry, bigBerry, wood, plank, seed, shipPiece, survivor })
            resource.resourceVisualsPrefab = Go("Visual_" + resource.name, holder);

        // The Sprout template gives berry after 1.5 seconds. Its ghost visuals start active and
        // its plant visuals inactive. It becomes the seed's planted-seed piece.
        var planted_seed = Piece<InteractablePlantedSeed>("Sprout", holder, Vector3.zero, 1.5f, berry);
        planted_seed.ghostVisuals = Go("ghostVisuals", planted_seed.transform);
        planted_seed.plantVisuals = Go("plantVisuals", planted_seed.transform, default, false);
        seed.interactablePlantedSeed = planted_seed;

        // Neither name is a key in kinds, so Piece leaves their interactableSO null.
        ghostResourcePrefab = ResourcePiece<InteractableGhostResource>("GhostResource", holder, Vector3.zero);
        droppedResourcePrefab = ResourcePiece<InteractableDroppedResource>("DroppedResource", holder, Vector3.zero);

        // The AudioSource and the PoolableAudioSource share one object.
        audioSourcePrefab = Add<AudioSource>("PoolableAudioSource", holder).gameObject.AddComponent<PoolableAudioSource>();
        crewEntryPrefab = Fill(Add<NewCrewEntryInterface>("NewCrewEntry", holder));
        interactableEntryPrefab = Add<NewInteractableEntryInterface>("NewInteractableEntry", holder);
        // Labels are made with an empty term, and their Localize components are handed to the
        // entry.
        interactableEntryPrefab.nameTextLocalize = Label("nameText", interactableEntryPrefab.transform, "").GetComponent<I2.Loc.Localize>();
        interactableEntryPrefab.descriptionTextLocalize = Label("descriptionText", interactableEntryPrefab.transform, "").GetComponent<I2.Loc.Localize>();
        Fill(interactableEntryPrefab);
        // Both entry cards sit 200 units up and open and close over 0.5 seconds with an
        // ease-in-out curve.
        foreach (NewEntryInterface card in new NewEntryInterface[] { crewEntryPrefab, interactableEntryPrefab })
        {
            card.transform.localPosition = new Vector3(0, 200, 0);
            (card.openDuration, card.closeDuration) = (0.5f, 0.5f);
            card.openAnimationCurve = card.closeAnimationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        }

        // The trigger box is 1.2 × 2 × 1.2, centred 1 unit up, so it spans from the ground to a
        // height of 2. It goes to crew[0].
        var speed_boost = Add<MemberSpeedBoostAbility>("SpeedBoostAbility", holder);
        Box(speed_boost.gameObject, new Vector3(1.2f, 2f, 1.2f), new Vector3(0, 1, 0)).isTrigger = true;
        crew[0].additionalSpecialties.Add(speed_boost);
        // The cast on the next line relies on this ability being crew[1]'s first additional
        // specialty.
        crew[1].additionalSpecialties.Add(Add<DurationOptimizerAbility>("DurationOptimizerAbility", holder));
        ((DurationOptimizerAbility)crew[1].additionalSpecialties[0]).multiplierPerCombo = new[] { 1f, 0.8f, 0.5f };
        // crew[2] gets two abilities and crew[3] gets one.
        crew[2].additionalSpecialties.Add(Add<CraftPlantDurationAbility>("CraftPlantDurationAbility", holder));
        crew[2].additionalSpecialties.Add(Add<PlantDaySkipAbility>("PlantDaySkipAbility", holder));
        crew[3].additionalSpecialties.Add(Add<NoResourceWeightAbility>("NoResourceWeightAbility", holder));

        // Substring(6) strips "Props/", so Pebbles gives "Pebbles_0" with weight 1 and "Pebbles_1"
        // with weight 2, and Flowers gives "Flowers_0". Each prop is registered under the shared
        // key that the tiles reference in Level.
        foreach (var (key, weights) in new[] { ("Props/Pebbles", new[] { 1f, 2f }), ("Props/Flowers", new[] { 1f }) })
            for (int i = 0; i < weights.Length; i++)
            {
                var prop = Add<TileProp>($"{key.Substring(6)}_{i}", holder);
                prop.probabilityWeight = weights[i];
                Addressables.RegisterAsset(key, prop.gameObject);
            }

        // The Bush and DryBush templates under the holder form the ecology-affected group, with a
        // starting penalty level of -1.
        InteractableDynamic bush = Bush(holder, 0, 0), dry_bush = Piece<InteractableDynamic>("DryBush", holder, Vector3.zero, 1f);
        gameSettings.resourcesAffectedByEcology = new[] { new InteractableAffectedByEcology { startingPenaltyLevel = -1, interactables = new List<InteractableDynamic> { bush, dry_bush } } };

        // Prefabs are matched to zones by list index, so the order of HostAssets.zones decides
        // which level each zone gets.
        zones[0].levels[0].levelPrefab = Tutorial();
        zones[1].levels[0].levelPrefab = Valley();
        zones[2].levels[0].levelPrefab = Crater();
    }

    /// <summary>
    /// A 6×4 board with the ship at (0,1), a spawn at (1,0), pollution at (3,1), a fruit tree at
    /// (4,2) and a bush at (2,3).
    /// </summary>
    private static GameObject Tutorial()
    {
        Transform root = Level("Tutorial", 6, 4), pieces = root.Find("Pieces");
        Ship(pieces, 0, 1);
        Spawn(root, 1, 0);
        Piece<InteractableDynamic>("Pollution", pieces, new Vector3(3, 0, 1), 2f);
        FruitTree(pieces, 4, 2);
        Bush(pieces, 2, 3);

        var canvas = Add<Canvas>("OnBoardingCanvas", root);
        // The canvas lives inside the level prefab, and the static field keeps a handle to its
        // onboarding interface.
        var onboarding = onBoardingInterface = Fill(canvas.gameObject.AddComponent<OnBoardingInterface>());
        Label("label", onboarding.nextInstructionButton.transform, "UI/Next");
        onboarding.pointerSize = onboarding.clickerSize = new Vector2(64, 64);
        onboarding.unitPointerOffset = onboarding.tilePointerOffset = new Vector3(0, 1, 0);
        // Must match the Pollution piece at (3,1) above; the SelectTask and ConfirmTask steps
        // force this tile.
        var pollution = new Vector2Int(3, 1);
        // The steps run in list order. The unnamed step adds tile (2,3), where the tutorial bush
        // stands, to the controller selection.
        onboarding.instructions = new List<OnBoardingManager.Instruction>
        {
            Step("Welcome", OnBoardingManager.BaseInstruction.None),
            Step("SelectUnit", OnBoardingManager.BaseInstruction.Unit, s => { s.unitIndex = 0; s.tileInstruction = OnBoardingManager.TileInstruction.ClickTile; }),
            Step("SelectTask", OnBoardingManager.BaseInstruction.Tile, s => { s.tileToForceCoordinates = pollution; s.tileInstruction = OnBoardingManager.TileInstruction.ClickInteractable; s.waitForInteraction = true; }),
            Step("ConfirmTask", OnBoardingManager.BaseInstruction.Tile, s => { s.tileToForceCoordinates = pollution; s.tileInstruction = OnBoardingManager.TileInstruction.ConfirmInteractable; s.waitForInteraction = true; }),
            Step("StartDay", OnBoardingManager.BaseInstruction.ForceStart),
            Step("NextDay", OnBoardingManager.BaseInstruction.ForceNextDay),
            Step("Morning", OnBoardingManager.BaseInstruction.WaitForSeconds, s => s.floatValue = 2f),
            Step("", OnBoardingManager.BaseInstruction.EditControllerSelection, s => { s.controllerSelection = OnBoardingManager.ControllerSelection.AddIllegal; s.tilesToForceCoordinates.Add(new Vector2Int(2, 3)); }),
            Step("NextZone", OnBoardingManager.BaseInstruction.ForceNextZone),
        };
        return root.gameObject;
    }

    private static GameObject Valley()
    {
        // An 8×6 board whose water cells (7,2) and (7,4) are obstacle tiles. The bridge at (7,3)
        // sits between them.
        Transform root = Level("Valley", 8, 6, new Vector2Int(7, 2), new Vector2Int(7, 4)), pieces = root.Find("Pieces");
        Ship(pieces, 1, 2);
        Spawn(root, 2, 0);
        Spawn(root, 3, 0);
        Spawn(root, 4, 0);
        FruitTree(pieces, 3, 3);
        // The tree and the rock each get a GraphUpdateScene that applies the obstacle pathfinding
        // tag.
        foreach (InteractableDynamic obstacle in new[] { Piece<InteractableDynamic>("Tree", pieces, new Vector3(5, 0, 1), 2f, wood), Piece<InteractableDynamic>("Rock", pieces, new Vector3(6, 0, 4), 2.5f) })
            obstacle.graphUpdateScene = Obstacle(obstacle.transform);
        Piece<InteractableDynamic>("Pollution", pieces, new Vector3(2, 0, 4), 2f);
        Piece<InteractableDynamic>("SeedBush", pieces, new Vector3(5, 0, 3), 1f, seed);

        // No collider on the root (collider is false). The click box is on the child collidersGo
        // instead, 0.9 × 0.3 × 0.9 on the interactable layer. The ground needs a seed and stays
        // after use.
        var ground = Piece<InteractableFertileGround>("FertileGround", pieces, new Vector3(4, 0, 4), 1.5f, null, false);
        ground.requiredResource.Add(seed);
        ground.removeOnInteractionFinished = false;
        ground.plantedSeedParentGo = Go("plantedSeedParentGo", ground.transform, default, false);
        ground.interactableParent = Go("interactableParent", ground.transform, default, false).transform;
        ground.collidersGo = Go("collidersGo", ground.transform);
        ground.collidersGo.layer = Constants.interactableLayer;
        Box(ground.collidersGo, new Vector3(0.9f, 0.3f, 0.9f), new Vector3(0, 0.15f, 0));

        // The workshop takes wood and crafts for 3 seconds. Its two ghost slots sit at local z
        // +0.35 and -0.35, with 0.3-unit boxes raised 1.5 units, and can't be queued.
        var workshop = Piece<InteractableCraftPlant>("Workshop", pieces, new Vector3(6, 0, 1), 1f);
        workshop.requiredResource.Add(wood);
        workshop.craftingDuration = 3f;
        workshop.removeOnInteractionFinished = false;
        workshop.ghostResources = new[] { 0.35f, -0.35f }.Select((z, i) =>
        {
            var slot = ResourcePiece<InteractableGhostResource>("Slot" + i, workshop.transform, new Vector3(0, 0, z), new Vector3(0.3f, 0.3f, 0.3f), new Vector3(0, 1.5f, 0));
            slot.removeOnInteractionFinished = false;
            slot.canBeQueued = false;
            return slot;
        }).ToArray();

        // Needs a plank. The only source of planks is the workshop recipe, which uses wood from
        // the tree at (5,1).
        var bridge = Piece<InteractableBuilderBridge>("Bridge", pieces, new Vector3(7, 0, 3), 2f);
        bridge.requiredResource.Add(plank);
        bridge.removeOnInteractionFinished = false;
        bridge.graphUpdateScene = Obstacle(bridge.transform);

        // Gives the water attribute and stays after use.
        var spring = Piece<InteractableGiveAttribute>("Spring", pieces, new Vector3(0, 0, 5), 1f);
        spring.attributesToAdd.Add(water);
        spring.removeOnInteractionFinished = false;
        spring.setStateToWaitInTheMorning = true;

        // Both sub-pieces sit at the ruins' position without colliders. RuinsSearch gives berry
        // after 2 seconds; RuinsClear gives nothing.
        var ruins = Piece<InteractableMultiple>("Ruins", pieces, new Vector3(4, 0, 2), 1f);
        ruins.interactables.Add(Piece<InteractableDynamic>("RuinsSearch", ruins.transform, Vector3.zero, 2f, berry, false));
        ruins.interactables.Add(Piece<InteractableDynamic>("RuinsClear", ruins.transform, Vector3.zero, 2f, null, false));

        // Three bulk weeds, at (5,5), (6,5) and (7,5).
        for (int x = 5; x <= 7; x++) Piece<InteractableDynamicBulk>("Weeds", pieces, new Vector3(x, 0, 5), 1f);
        Piece<InteractableDynamic>("Wreck", pieces, new Vector3(7, 0, 0), 2f, shipPiece);
        Bush(pieces, 0, 4);
        return root.gameObject;
    }

    private static GameObject Crater()
    {
        // A 6×5 board with no water cells. The Pod at (5,4) gives the survivor resource.
        Transform root = Level("Crater", 6, 5), pieces = root.Find("Pieces");
        Ship(pieces, 1, 2);
        Spawn(root, 2, 0);
        Spawn(root, 3, 0);
        Spawn(root, 4, 0);
        Piece<InteractableDynamic>("Pod", pieces, new Vector3(5, 0, 4), 2f, survivor);
        FruitTree(pieces, 3, 3);
        Bush(pieces, 0, 4);
        Bush(pieces, 4, 1);
        Piece<InteractableDynamic>("Tree", pieces, new Vector3(5, 0, 1), 2f, wood);
        Piece<InteractableDynamic>("Pollution", pieces, new Vector3(2, 0, 4), 2f);
        return root.gameObject;
    }

    private static OnBoardingManager.Instruction Step(string term, OnBoardingManager.BaseInstruction type, System.Action<OnBoardingManager.Instruction> set = null)
    {
        // The term serves as both the step's name and its text path.
        var instruction = new OnBoardingManager.Instruction { name = term, textTermPath = term, type = type };
        set?.Invoke(instruction);
        return instruction;
    }

    /// <summary>The level root with its tile grid (obstacle cells: water) and the cinematic shot.</summary>
    private static Transform Level(string name, int width, int depth, params Vector2Int[] water)
    {
        // The root is "Level_<name>" under the holder, with children "Tiles" and "Pieces"; callers
        // find "Pieces" by that name.
        Transform root = Go("Level_" + name, holder).transform, tiles = Go("Tiles", root).transform;
        Go("Pieces", root);
        // One tile per cell, so the Valley's 8×6 grid makes 48 tiles at world (x, 0, z).
        for (int x = 0; x < width; x++)
            for (int z = 0; z < depth; z++)
            {
                GameObject go = Go($"Tile_{x}_{z}", tiles, new Vector3(x, 0, z));
                go.layer = Constants.tileLayer;
                // The box is 0.2 tall and centred at -0.1, so its top lies at y = 0, where pieces
                // stand.
                Box(go, new Vector3(1, 0.2f, 1), new Vector3(0, -0.1f, 0));
                var tile = go.AddComponent<Tile>();
                // Only cells passed as water become obstacle tiles.
                tile.isObstacle = water.Contains(new Vector2Int(x, z));
                var visuals = go.AddComponent<TileVisuals>();
                visuals.tile = tile;
                visuals.projector = Go("projector", go.transform, default, false);
                visuals.propsParent = Go("propsParent", go.transform).transform;
                visuals.colors = new Color[0];
                visuals.propNoiseOctaves = new[] { new PerlinNoiseOctave { frequency = 0.3f } };
                // These keys must match the ones registered for the props in Build.
                visuals.propsReferences = new[] { new AssetReference("Props/Pebbles"), new AssetReference("Props/Flowers") };
                visuals.propProbability = 0.2f;
            }

        // Every level gets one shot: a virtual camera with a dolly, a 0.5 second delay and 2.5
        // seconds of play.
        var shot = Add<CinematicShot>("CinematicShot", root);
        shot.virtualCamera = Add<CinemachineVirtualCamera>("virtualCamera", shot.transform);
        Add<CinemachineTrackedDolly>("dolly", shot.virtualCamera.transform);
        shot.delayBeforePlaying = 0.5f;
        shot.shotDuration = 2.5f;
        shot.fadeToBlackTransition = new Transition(0.5f, 0.3f, 0.5f);
        return root;
    }

    private static void Spawn(Transform root, int x, int z) => Go("SpawnPoint", root, new Vector3(x, 0, z)).AddComponent<UnitSpawnPoint>();

    private static BoxCollider Box(GameObject go, Vector3 size, Vector3 center)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.center = center;
        return box;
    }

    private static GraphUpdateScene Obstacle(Transform piece)
    {
        var graph_update = piece.gameObject.AddComponent<GraphUpdateScene>();
        graph_update.setTag = new PathfindingTag(Constants.obstaclePathfindingTagIndex);
        return graph_update;
    }

    /// <summary>A board piece: kind, duration, resource given, a box on the interactable layer.</summary>
    private static T Piece<T>(string kind, Transform parent, Vector3 position, float duration, Resource_ScriptableObject resource = null,
        bool collider = true, Vector3? box_size = null, Vector3? box_center = null) where T : InteractableDynamic
    {
        // The object is named after the kind. Names that aren't keys in kinds, such as "Slot0",
        // get a null interactableSO. The default box is 0.9 × 1 × 0.9, centred 0.5 up, so it spans
        // y 0 to 1.
        GameObject go = Go(kind, parent, position);
        go.layer = Constants.interactableLayer;
        if (collider) Box(go, box_size ?? new Vector3(0.9f, 1f, 0.9f), box_center ?? new Vector3(0, 0.5f, 0));
        T piece = go.AddComponent<T>();
        piece.interactableSO = kinds.GetValueOrDefault(kind);
        piece.duration = duration;
        piece.resourceGivenSO = resource;
        piece.selectionDecalProjector = Add<DecalProjector>("selectionDecalProjector", go.transform);
        // The effects component is given the Animator added to the same object.
        go.AddComponent<InteractableEffects>().animator = go.AddComponent<Animator>();
        return piece;
    }

    private static T ResourcePiece<T>(string name, Transform parent, Vector3 position, Vector3? box_size = null, Vector3? box_center = null) where T : InteractableResource
    {
        // Always a 1 second duration and no resource given. The default box is a 0.6-unit cube
        // sitting on the ground.
        T piece = Piece<T>(name, parent, position, 1f, null, true, box_size ?? new Vector3(0.6f, 0.6f, 0.6f), box_center ?? new Vector3(0, 0.3f, 0));
        piece.visualsParent = Go("visualsParent", piece.transform).transform;
        piece.hiddenPreviewVisuals = Go("hiddenPreviewVisuals", piece.transform, default, false);
        // Only ghost resources get ghostVisuals.
        if (piece is InteractableGhostResource ghost) ghost.ghostVisuals = Go("ghostVisuals", piece.transform);
        return piece;
    }

    private static void Ship(Transform pieces, int x, int z)
    {
        // Built without Piece, so the ship has no kind, duration or selection decal. Its box is
        // 0.9 × 1.5 × 0.9, resting on the ground.
        GameObject go = Go("Ship", pieces, new Vector3(x, 0, z));
        go.layer = Constants.interactableLayer;
        Box(go, new Vector3(0.9f, 1.5f, 0.9f), new Vector3(0, 0.75f, 0));
        var ship = go.AddComponent<InteractableShip>();
        ship.meshRenderer = Add<MeshRenderer>("meshRenderer", go.transform);
        ship.meshRenderer.materials = new[] { new Material(Shader.Find("Ship")) };
        ship.canInteractFeedback = Go("canInteractFeedback", go.transform);
    }

    private static void FruitTree(Transform pieces, int x, int z)
    {
        // Gives no resource directly. Its fruits are two models, one tied to berry and one to
        // bigBerry.
        var tree = Piece<InteractableFruitTree>("FruitTree", pieces, new Vector3(x, 0, z), 1.5f);
        tree.removeOnInteractionFinished = false;
        tree.normalModel = Go("normalModel", tree.transform);
        tree.needWaterModel = Go("needWaterModel", tree.transform);
        tree.growingFruits.Add(new GrowingFruit { model = Go("BerryModel", tree.transform), associatedResource = berry });
        tree.growingFruits.Add(new GrowingFruit { model = Go("BigBerryModel", tree.transform), associatedResource = bigBerry });
    }

    /// <summary>
    /// A bush takes 1.5 seconds and gives berry.
    /// </summary>
    private static InteractableDynamic Bush(Transform parent, int x, int z) => Piece<InteractableDynamic>("Bush", parent, new Vector3(x, 0, z), 1.5f, berry);
}
