// The host example (a stand-in for Unity's editor, scenes and player input, not part of the game): the 'screen' printout of what a player would see.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The `screen` command: what a player would see — game state, the visible interface, the dialogue
/// line, the crew and the board.
/// </summary>
public static class HostScreen
{
    /// <summary>
    /// Prints the game state, the visible interface, the crew and the board. When there is no
    /// GameManager, as in the bootstrap scene, only the interface section is printed.
    /// </summary>
    public static void Print()
    {
        Console.WriteLine($"== screen: time {Time.time:0.00}s ==");
        GameManager game = Singleton<GameManager>.Instance;
        // The UnityEngine.Object boolean test is false for both null and destroyed objects.
        if (game)
        {
            LevelManager levels = Singleton<LevelManager>.Instance;
            // The remaining time appears only during the Day phase, and only when a timer exists.
            string timer = game.currentPhase is GamePhase.Day && game.timer != null ? $" | time left {game.timer.currentTime:0.0}s" : "";
            // The level name falls back to "-" when no level is loaded. The time scale is added
            // only when it differs from 1.
            Console.WriteLine($"phase {game.currentPhase} | day {game.currentDay} | zone {game.currentZoneIndex} {(levels.currentLoadedLevel ? levels.currentLoadedLevel.name : "-")}" +
                              $" | food {game.resourceInventory.GetResourceAmount(ResourceType.Food)}/{game.gameSettings.maxFood} | ecology {Singleton<ScoreManager>.Instance.currentEcologicalScore}{timer}" +
                              (Time.timeScale != 1 ? $" | time scale {Time.timeScale}" : ""));
            Console.WriteLine($"objectives: ship pieces {game.shipPiecesObtainedInThisArea.Count}/{game.shipPiecesInThisArea.Count}, crew found {game.missingCrewMembersFoundInThisArea.Count}/{game.missingCrewMembersInThisArea.Count}" +
                              $" | ui {Singleton<InGameUIManager>.Instance.state} | selection {Singleton<BoardControllerManager>.Instance.controllerState}" +
                              $" {Name(Singleton<BoardControllerManager>.Instance.currentSelectedUnit)} {Name(Singleton<BoardControllerManager>.Instance.currentSelectedInteractable)}".TrimEnd());
            CameraManager camera = Singleton<CameraManager>.Instance;
            Vector3 view = camera.cameraTargetPointParent.position;
            CheatManager cheats = Singleton<CheatManager>.Instance;
            // GetZoomPercentage is printed times 100, so 0.25 shows as "25%". A negative
            // currentFlyCam means no free-fly camera is in use, and the position part is left out.
            Console.WriteLine($"camera: centre {view.x:0.0},{view.z:0.0} zoom {camera.GetZoomPercentage() * 100:0}%" + (camera.uiCamera.enabled ? "" : " | world-space interface camera off") +
                              (cheats.currentFlyCam >= 0 ? $" | free fly camera at {cheats.freeFlyCams[cheats.currentFlyCam].transform.position}" : ""));
            DialogueManager dialogue = Singleton<DialogueManager>.Instance;
            // The index check keeps a dialogue that has not started, or has run past its last
            // line, from printing a line.
            if (dialogue.currentDialogueData != null && dialogue.currentDialogueIndex >= 0 && dialogue.currentDialogueIndex < dialogue.currentDialogueData.lines.Count)
            {
                DialogueLineData line = dialogue.currentDialogueData.lines[dialogue.currentDialogueIndex];
                Console.WriteLine($"dialogue: {line.speaker}: {line.text} ({line.expression})");
            }
        }

        Console.WriteLine("interface:");
        // Objects that are inactive in the hierarchy, or under a faded canvas group, are skipped.
        // Describe returns null for objects with nothing to show.
        foreach (GameObject go in EngineLoop.AllGameObjects.Where(go => go.activeInHierarchy && Visible(go.transform)))
            if (Describe(go) is string line) Console.WriteLine("  " + line);

        if (!game) return;
        Console.WriteLine("crew:");
        // Units inside the ship are listed even when their object is inactive, and they print only
        // "in the ship".
        foreach (Unit unit in Singleton<CrewManager>.Instance.units.Where(unit => unit.gameObject.activeSelf || unit.isInsideShip))
        {
            int tasks = Singleton<GameActionManager>.Instance.GetUnitQueuedActions(unit).Count;
            // The water part appears only when the unit has the water attribute, with its count.
            string water = unit.unitAttributes.HasAttribute(HostAssets.water, out int count) ? $" water x{count}" : "";
            // Each duration modifier prints as the object's name and its multiplier, for example
            // "Tree x1.5".
            string modifiers = string.Join(", ", unit.currentInteractableSpeedModifiers.Select(m => $"{Name(m.Key)} x{m.Value:0.##}"));
            Console.WriteLine(unit.isInsideShip ? $"  {unit.name}: in the ship"
                : $"  {unit.name}: {unit.state} at {Cell(unit.transform.position)} speed {unit.unitMovements.aiPath.maxSpeed:0.##} carrying {Name(unit.carriedResource)} tasks {tasks}{water} durations {modifiers}{(unit.isSelected ? " [selected]" : "")}");
        }

        Console.WriteLine("board:");
        // Sorting by x and then z keeps the board order stable from one printout to the next.
        foreach (InteractableBase piece in UnityEngine.Object.FindObjectsOfType<InteractableBase>().OrderBy(p => p.transform.position.x).ThenBy(p => p.transform.position.z))
        {
            // Tile-linked pieces show map coordinates. Other pieces show their rounded world
            // position marked with "*".
            string where = piece.IsLinkedToTile ? $"{piece.tile.mapCoordinates.x},{piece.tile.mapCoordinates.y}" : Cell(piece.transform.position) + "*";
            // A resource that hides its preview shows "?" in place of the resource it gives.
            string what = piece is InteractableDynamic dynamic
                ? $"{dynamic.GetType().Name} {Name(dynamic.interactableSO)} {dynamic.state}" + (dynamic.GetResourceGivenSO() ? " gives " + (dynamic is InteractableResource { isHidingPreview: true } ? "?" : Name(dynamic.GetResourceGivenSO())) : "") +
                  (dynamic is InteractablePlantedSeed seed ? $" cycle {seed.currentCycle}/{seed.cyclesToGrow}" : "") +
                  (dynamic is InteractableCraftPlant plant ? $" next craft x{plant.nextCraftingSpeedMultiplier}" : "") +
                  (dynamic.unitsQueueing.Count > 0 ? $" queued by {string.Join(", ", dynamic.unitsQueueing.Select(Name))}" : "")
                : piece.GetType().Name;
            Console.WriteLine($"  ({where}) {what}");
        }
    }

    /// <summary>
    /// Prints "-" for a null or destroyed object.
    /// </summary>
    private static string Name(UnityEngine.Object obj) => obj ? obj.name : "-";

    /// <summary>
    /// Rounds x and z to whole numbers. For example, (3.4, 0, -1.6) gives "3,-2".
    /// </summary>
    private static string Cell(Vector3 position) => $"{Mathf.RoundToInt(position.x)},{Mathf.RoundToInt(position.z)}";

    /// <summary>Not faded out by a transparent canvas group above it.</summary>
    private static bool Visible(Transform transform) => transform.GetComponentsInParent<CanvasGroup>().All(group => group.alpha > 0.01f);

    /// <summary>
    /// Selectables print their kind, state and child texts. A plain text prints only when it is
    /// non-empty and not inside a selectable, so button labels appear once, on their button's line.
    /// </summary>
    private static string Describe(GameObject go)
    {
        string path = HostUI.PathOf(go.transform);
        // All non-empty child texts are joined with spaces, so a button's label text is included
        // with the button.
        string label = string.Join(" ", go.GetComponentsInChildren<TMP_Text>().Select(t => t.text).Where(t => !string.IsNullOrEmpty(t)));
        if (go.GetComponent<Selectable>() is Selectable selectable)
        {
            // A control counts as disabled when it is not interactable, or when any canvas group
            // above it blocks input or is not interactable.
            string state = selectable.interactable && selectable.GetComponentsInParent<CanvasGroup>().All(g => g.blocksRaycasts && g.interactable) ? "" : " (disabled)";
            return selectable switch
            {
                Toggle toggle => $"{path} [toggle {(toggle.isOn ? "on" : "off")}]{state} {label}",
                TMP_Dropdown dropdown => $"{path} [dropdown {dropdown.value}: {string.Join(" | ", dropdown.options.Select(o => o.text))}]{state}",
                TMP_InputField field => $"{path} [input '{field.text}']{state} {label}",
                _ => $"{path} [button]{state} {label}"
            };
        }
        if (go.GetComponent<TMP_Text>() is not TMP_Text text || string.IsNullOrEmpty(text.text) || go.GetComponentInParent<Selectable>()) return null;
        return $"{path}: {text.text}";
    }
}
