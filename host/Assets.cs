// The host example (a stand-in for Unity's editor, scenes and player input, not part of the game): the game's assets (ScriptableObjects) built in code.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;

/// <summary>
/// The asset files the Unity project would hold, made in code: settings, zones and levels, crew,
/// resources, interactable kinds, recipe, attribute, audio and lighting. Prefab references are
/// filled in by HostLevels.
/// </summary>
public static class HostAssets
{
    /// <summary>
    /// Every field here is null until Build runs, and HostLevels.Build reads crew, zones, kinds,
    /// gameSettings and the resources, so this Build has to run before that one.
    /// </summary>
    public static GameSettings_ScriptableObject gameSettings;
    public static DialogueSettings_ScriptableObject dialogueSettings;
    public static LightingPreset_ScriptableObject lighting;
    public static List<Zone_ScriptableObject> zones;
    public static List<Unit_ScriptableObject> crew;
    /// <summary>
    /// Keyed by the same string as each asset's name. Resource and CrewMember here, and
    /// HostLevels.Piece, look kinds up by that name.
    /// </summary>
    public static Dictionary<string, Interactable_ScriptableObject> kinds;
    public static Dictionary<string, AudioAsset_ScriptableObject> audio;
    public static Resource_ScriptableObject berry, bigBerry, wood, plank, shipPiece, survivor;
    public static Seed_Resource_ScriptableObject seed;
    public static UnitAttribute_ScriptableObject water;

    /// <summary>
    /// The name set here is used as a lookup key later. Zones are registered with Addressables
    /// under it, and kinds and audio are keyed by the same string.
    /// </summary>
    public static T Make<T>(string name) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset;
    }

    public static void Build()
    {
        // Built first because Resource and CrewMember index into it with kinds[name]. A name
        // missing from this list throws KeyNotFoundException there, and a repeated name makes
        // ToDictionary throw.
        kinds = new[]
        {
            "FruitTree", "Berry", "BigBerry", "Tree", "Wood", "Plank", "Rock", "Pollution", "FertileGround", "SeedBush",
            "Seed", "Sprout", "Workshop", "Bridge", "Spring", "Ruins", "RuinsSearch", "RuinsClear", "Weeds", "Bush",
            "DryBush", "Wreck", "ShipPiece", "Pod", "Survivor"
        }.ToDictionary(n => n, n =>
        {
            var kind = Make<Interactable_ScriptableObject>(n);
            // For example, "Wood" gets the path "Interactables/Wood".
            kind.localizationPath = "Interactables/" + n;
            return kind;
        });

        // The arguments after the name are the resource type, the carrying speed multiplier and
        // whether it can be stored in the ship. Each name must also be a key in kinds.
        berry = Resource<Resource_ScriptableObject>("Berry", ResourceType.Food, 1f, true);
        bigBerry = Resource<Resource_ScriptableObject>("BigBerry", ResourceType.Food, 1f, true);
        // BigBerry is built exactly like Berry; only its amount is then set to 2.
        bigBerry.amount = 2;
        wood = Resource<Resource_ScriptableObject>("Wood", ResourceType.None, 0.8f, false);
        plank = Resource<Resource_ScriptableObject>("Plank", ResourceType.None, 0.8f, false);
        // Uses the seed subtype so that HostLevels can attach the planted-seed piece to it.
        seed = Resource<Seed_Resource_ScriptableObject>("Seed", ResourceType.None, 1f, false);
        shipPiece = Resource<Resource_ScriptableObject>("ShipPiece", ResourceType.ShipPiece, 0.6f, true);
        survivor = Resource<Resource_ScriptableObject>("Survivor", ResourceType.UnitToSave, 0.5f, true);

        water = Make<UnitAttribute_ScriptableObject>("Water");
        water.doesResetAtEndOfDay = true;

        // The only recipe in the game: one wood in, one plank out. It reaches the game through
        // gameSettings.recipes below.
        var recipe = Make<CraftPlantRecipe_ScriptableObject>("WoodToPlank");
        recipe.resourceIn = new List<Resource_ScriptableObject> { wood };
        recipe.resourceOut = plank;

        // Each tuple is (name, seconds, loop). The clip is mono at 8000 Hz with seconds × 8000
        // samples, so "MainTheme" gets 480000 samples and "NextDialogue" gets 2400.
        audio = new[]
        {
            ("MainTheme", 60f, true), ("ResolutionTheme", 60f, true), ("ResultTheme", 60f, true), ("MorningDialogTheme", 60f, true),
            ("EveningDialogTheme", 60f, true), ("TutorialMusic", 60f, true), ("ValleyMusic", 60f, true), ("CraterMusic", 60f, true),
            ("PlanetAmbient", 30f, true), ("ShipAmbient", 30f, true), ("ResolutionJingle", 2f, false), ("NightToMorning", 1f, false),
            ("NextDialogue", 0.3f, false), ("NextInstruction", 0.3f, false), ("UnitSelected", 0.3f, false),
            ("InteractableSelected", 0.3f, false), ("RecapOpen", 0.5f, false), ("RecapHide", 0.3f, false), ("RecapShow", 0.3f, false),
            ("NewEntry", 0.5f, false)
        }.ToDictionary(a => a.Item1, a =>
        {
            var asset = Make<AudioAsset_ScriptableObject>(a.Item1);
            asset.audioClips = new[] { AudioClip.Create(a.Item1, (int)(a.Item2 * 8000), 1, 8000, false) };
            asset.loop = a.Item3;
            // The mixer group is chosen from the name. A name ending in Theme or Music goes to
            // Music, one starting with Recap or Next goes to UI, and any other goes to Gameplay.
            // For example, "RecapOpen" goes to UI, and both "PlanetAmbient" and "UnitSelected" go
            // to Gameplay.
            asset.mixerGroupType = a.Item1.EndsWith("Theme") || a.Item1.EndsWith("Music") ? AudioMixerGroupType.Music
                : a.Item1.StartsWith("Recap") || a.Item1.StartsWith("Next") ? AudioMixerGroupType.UI : AudioMixerGroupType.Gameplay;
            return asset;
        });

        // The order matters: HostLevels.Build hands out abilities by index, crew[0] to crew[3].
        crew = new List<Unit_ScriptableObject>
        {
            CrewMember("Ada", true, new Color(1f, 0.5f, 0.3f), 0.5f, ("Pollution", 0.5f)),
            CrewMember("Bo", false, new Color(0.3f, 0.6f, 1f), 0.8f, ("Rock", 0.7f)),
            CrewMember("Cy", true, new Color(0.4f, 0.9f, 0.4f), 0.5f, ("FertileGround", 0.5f)),
            CrewMember("Dan", false, new Color(0.9f, 0.8f, 0.2f), 0.5f, ("Wreck", 0.8f)),
        };
        // Bo is the only crew member given canWorkOvertime.
        crew[1].canWorkOvertime = true;

        gameSettings = Make<GameSettings_ScriptableObject>("GameSettings");
        gameSettings.dawnTime = 6;
        gameSettings.duskTime = 20;
        gameSettings.fastForwardDuration = 1;
        gameSettings.defaultTransition = new Transition(0.5f, 0.5f, 0.5f);
        gameSettings.skipCinematicTransition = new Transition(0.3f, 0.2f, 0.3f);
        gameSettings.shipToObjectivesTransition = new Transition(0.5f, 0.5f, 0.5f);
        gameSettings.newLevelTransition = new Transition(0.5f, 1f, 0.5f);
        // These are the same instances held in kinds, so a piece that HostLevels.Piece gives
        // kinds["Tree"] refers to this very asset.
        gameSettings.interactableTreeSO = kinds["Tree"];
        gameSettings.interactablePollutionSO = kinds["Pollution"];
        gameSettings.interactableFertileGroundSO = kinds["FertileGround"];
        gameSettings.interactableBreakableWallSO = kinds["Rock"];
        gameSettings.efficiencyRatingSteps = new[] { 0.25f, 0.5f, 0.75f };
        gameSettings.ecologicalImpactRatingSteps = new[] { -10, 0, 10 };
        gameSettings.ecologicalScoreAtStart = 3;
        gameSettings.rockDestroyedScoreAmount = -2;
        // Holds all 25 kinds.
        gameSettings.interactables = kinds.Values.ToArray();
        gameSettings.recipes = new[] { recipe };

        dialogueSettings = Make<DialogueSettings_ScriptableObject>("DialogueSettings");
        dialogueSettings.dialoguesTermsForMorning = new List<string> { "Intro_0", "Valley_0", "Crater_0" };
        dialogueSettings.dialoguesTermsForNextZone = new List<string> { "Leave_0", "Leave_1" };

        lighting = Make<LightingPreset_ScriptableObject>("LightingPreset");
        // Each lighting gradient is night at both ends and day in the middle; see Gradient below.
        lighting.ambientColor = Gradient(new Color(0.1f, 0.1f, 0.3f), new Color(1f, 0.95f, 0.8f));
        lighting.fogColor = Gradient(Color.black, Color.gray);
        lighting.sunDirectionalLightColor = Gradient(new Color(1f, 0.6f, 0.3f), Color.white);
        lighting.moonDirectionalLightColor = Gradient(new Color(0.3f, 0.3f, 0.6f), Color.black);

        // The arguments after the name are the index, onboarder index, landing score, units
        // outside the ship, units inside it, and whether to focus the ship at start. Each name
        // must have a matching "<name>Music" key in audio, so audio has to be built before this.
        zones = new List<Zone_ScriptableObject>
        {
            Zone("Tutorial", 0, 0, 0, 1, 0, true),
            Zone("Valley", 1, -1, -2, 2, 1, false),
            Zone("Crater", 2, -1, -2, 2, 1, false),
        };
        // Each zone is registered twice: under its own name, such as "Zone_Valley", and under the
        // key "Zone" that all three zones share.
        foreach (Zone_ScriptableObject zone in zones)
        {
            Addressables.RegisterAsset(zone.name, zone);
            Addressables.RegisterAsset("Zone", zone);
        }
    }

    /// <summary>
    /// Only works for names that are keys in kinds, because the matching kind is looked up with
    /// kinds[name].
    /// </summary>
    private static T Resource<T>(string name, ResourceType type, float carrying_speed, bool can_be_stored_in_ship) where T : Resource_ScriptableObject
    {
        T resource = Make<T>(name);
        resource.resourceType = type;
        resource.carryingSpeedMultiplier = carrying_speed;
        resource.canBeStoredInShip = can_be_stored_in_ship;
        resource.interactableSO = kinds[name];
        return resource;
    }

    /// <summary>
    /// Gives "Ada" the localization path "Crew/CrewMember_Ada". The movement threshold is always 3,
    /// and exactly one speed modifier is added, for the named kind.
    /// </summary>
    private static Unit_ScriptableObject CrewMember(string name, bool is_feminine, Color color, float overtime_threshold, (string kind, float multiplier) modifier)
    {
        var unit = Make<Unit_ScriptableObject>(name);
        unit.unitNameLocalizationPath = "Crew/CrewMember_" + name;
        unit.isFeminine = is_feminine;
        unit.color = color;
        unit.interactionOvertimeThreshold = overtime_threshold;
        unit.movementOvertimeThreshold = 3;
        unit.interactableSpeedModifiers.Add(new InteractableSpeedModifier { interactableScriptableObject = kinds[modifier.kind], multiplier = modifier.multiplier });
        return unit;
    }

    /// <summary>
    /// Makes the zone "Zone_&lt;name&gt;" and one level named plain "&lt;name&gt;", linked both
    /// ways. HostLevels fills in the level's prefab later. For example, "Tutorial" picks up
    /// audio["TutorialMusic"].
    /// </summary>
    private static Zone_ScriptableObject Zone(string name, int index, int onboarder_index, int landing_score, int outside, int inside, bool focus_ship)
    {
        var zone = Make<Zone_ScriptableObject>("Zone_" + name);
        zone.zoneIndex = index;
        zone.onBoarderIndex = onboarder_index;
        zone.landingScore = landing_score;
        zone.outsideOfShipUnitCount = outside;
        zone.insideOfShipUnitCount = inside;
        zone.focusShipAtStart = focus_ship;
        zone.musicAsset = audio[name + "Music"];
        var level = Make<Level_ScriptableObject>(name);
        level.linkedZone = zone;
        zone.levels.Add(level);
        return zone;
    }

    /// <summary>
    /// The night colour sits at times 0 and 1 and the day colour at 0.5, all fully opaque.
    /// Evaluating at 0.25 gives a colour halfway between night and day.
    /// </summary>
    private static Gradient Gradient(Color night, Color day)
    {
        var gradient = new Gradient();
        gradient.SetKeys(new[] { new GradientColorKey(night, 0f), new GradientColorKey(day, 0.5f), new GradientColorKey(night, 1f) },
            new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
        return gradient;
    }
}
