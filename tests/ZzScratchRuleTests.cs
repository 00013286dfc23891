using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static HostAssets;

public class ZzScratchRuleTests
{
    static string Q(int u) => string.Join(",", GameActionManager.Instance.GetUnitQueuedActions(Play.Unit(u)).Select(a => a.interactable ? a.interactable.name + (a.dependencyGameAction is null ? "" : "<" + a.dependencyGameAction.interactable?.name) + (a.tileToDropResource ? "@" + a.tileToDropResource.mapCoordinates : "") : "null"));
    [Fact]
    public void S1()
    {
        Play.NewGame();
        var b = BoardControllerManager.Instance;
        Play.Do("press CrewList/crewButton0/mainButton", "click 5 1", "press TaskPanel/confirmButton");
        L($"## after tree {b.controllerState} {Q(0)}");
        Play.Do("click 4 4", "press TaskPanel/confirmButton");
        L($"## after ground {b.controllerState} {Q(0)}");
        Play.Do("click 6 1", "press TaskPanel/cancelButton");
        L($"## after cancel {b.controllerState} {b.currentSelectedInteractable?.name} {Q(0)}");
        Play.Do("click 6 1", "press TaskPanel/confirmButton");
        L($"## after workshop {b.controllerState} {Q(0)}");
        var ws = Play.Piece<InteractableCraftPlant>(6, 1);
        System.Console.WriteLine($"## slots {string.Join(",", ws.ghostResources.Select(g => g.canBeQueued + ":" + g.GetResourceGivenSO()?.name + ":" + g.isHidingPreview))} canq {ws.CanBeQueued()}");
        GameActionManager.Instance.DequeueGameAction(GameActionManager.Instance.GetUnitQueuedActions(Play.Unit(0))[0]);
        L($"## after deq {b.controllerState} {Q(0)} slots {string.Join(",", ws.ghostResources.Select(g => g.canBeQueued))} tree {string.Join(",", Play.Piece<InteractableDynamic>(5,1).unitsQueueing)} ws {string.Join(",", ws.unitsQueueing)}");
        Play.Do("click 1 2");
        L($"## after ship {b.controllerState} {Q(0)}");
        Play.Do("click 3 2");
        L($"## after tile {b.controllerState} {Q(0)}");
        Play.Do("screen");
        File.WriteAllText("/tmp/rt/s1.out", Play.output);
    }
    [Fact]
    public void S2()
    {
        Play.NewGame();
        var b = BoardControllerManager.Instance;
        Play.Do("press CrewList/crewButton2/mainButton", "click 5 1", "press TaskPanel/confirmButton", "click 1 2");
        System.Console.WriteLine($"## wood ship {b.controllerState} {Q(2)}");
        Play.Do("press CrewList/crewButton0/mainButton", "click 2 0", "click 3 0");
        System.Console.WriteLine($"## unit click {b.controllerState} {b.currentSelectedUnit.name}");
        Play.Do("click 2 2", "click 1 3");
        System.Console.WriteLine($"## near ship {b.controllerState} {Q(2)}");
        Play.Do("press TaskPanel/cancelButton", "click 0 4", "press TaskPanel/confirmButton", "click 1 2");
        System.Console.WriteLine($"## berry ship {b.controllerState} {Q(2)}");
        Play.Do("click 1 2");
        System.Console.WriteLine($"## ship again {b.controllerState} {Q(2)}");
        Play.Do("click 6 1.35");
        System.Console.WriteLine($"## slot {b.controllerState} {b.currentSelectedInteractable?.name}");
        Play.Do("screen");
        File.WriteAllText("/tmp/rt/s2.out", Play.output);
    }

    static void Tl(float secs){ for (int i=0;i<secs*10;i++){ Play.Do("wait 0.1"); System.Console.WriteLine($"## t{Time.time:0.00} {GameManager.Instance.currentPhase} left {GameManager.Instance.timer?.currentTime:0.00} " + string.Join(" | ", CrewManager.Instance.units.Where(u=>u.gameObject.activeSelf).Select(u => $"{u.name} {u.state} {u.transform.position.x:0.0},{u.transform.position.z:0.0} c:{u.carriedResource?.name}"))); } }
    [Fact]
    public void O1()
    {
        Play.NewGame();
        GameManager.Instance.CHEAT_AddDayDuration(-28);
        Play.Do("press CrewList/crewButton1/mainButton", "click 6 4", "press TaskPanel/confirmButton",
          "press CrewList/crewButton2/mainButton", "click 5 1", "press TaskPanel/confirmButton", "click 4 1",
          "press CrewList/crewButton0/mainButton", "click 4 2", "press TaskPanel/confirmSecondButton", "press HUD/startDayButton");
        Tl(6);
        Play.Do("screen");
        File.WriteAllText("/tmp/rt/o1.out", Play.output);
    }

    [Fact]
    public void O2()
    {
        Play.NewGame();
        GameManager.Instance.CHEAT_AddDayDuration(-28.2f);
        Play.Do("key ctrl+F1", "press CrewList/crewButton1/mainButton", "click 6 4", "press TaskPanel/confirmButton",
          "press CrewList/crewButton2/mainButton", "click 5 1", "press TaskPanel/confirmButton", "click 4 1",
          "press CrewList/crewButton0/mainButton", "click 4 2", "press TaskPanel/confirmSecondButton",
          "press CrewList/crewButton3/mainButton", "click 0 4", "press TaskPanel/confirmButton", "click 1 2", "press HUD/startDayButton");
        Tl(4);
        Play.Do("screen");
        File.WriteAllText("/tmp/rt/o2.out", Play.output);
    }
    [Fact]
    public void O3()
    {
        Play.NewGame();
        GameManager.Instance.CHEAT_AddDayDuration(-26f);
        Play.Do("press CrewList/crewButton0/mainButton", "click 3 3", "press TaskPanel/confirmButton", "click 1 2",
          "press CrewList/crewButton2/mainButton", "click 7 0", "press TaskPanel/confirmButton", "click 1 2", "press HUD/startDayButton");
        Tl(8);
        Play.Do("screen");
        File.WriteAllText("/tmp/rt/o3.out", Play.output);
    }

    static void EndDay(){ Play.Do("press HUD/startDayButton"); for (int i = 0; i < 100 && GameManager.Instance.currentPhase != GamePhase.Evening; i++) Play.Do(GameManager.Instance.currentPhase == GamePhase.NewEntries ? "click 0 0" : "wait 0.5"); }
    static string St() => string.Join(" ", CrewManager.Instance.units.Select(u => u.name + ":" + u.state + (u.isInsideShip ? "(ship)" : "")));
    [Fact]
    public void F1()
    {
        Play.NewGame();
        GameManager.Instance.RemoveResource(ResourceType.Food, 1);
        CrewManager.Instance.ToggleUnitInShip(0);
        System.Console.WriteLine($"## start {St()} t{Time.time}");
        EndDay();
        System.Console.WriteLine($"## evening {St()} food {GameManager.Instance.resourceInventory.GetResourceAmount(ResourceType.Food)} t{Time.time}");
        Play.Do("press Recap/nextDayButton", "screen");
        System.Console.WriteLine($"## dlg {DialogueManager.Instance.currentDialogueData?.key}");
        Play.Do("press DialogueBox/panel/nextButton", "wait 3");
        System.Console.WriteLine($"## morning {GameManager.Instance.currentPhase} {St()}");
        CrewManager.Instance.ToggleUnitInShip(0);
        Play.Do("press CrewList/crewButton0/mainButton");
        System.Console.WriteLine($"## sel {BoardControllerManager.Instance.currentSelectedUnit?.name} {St()}");
        EndDay();
        System.Console.WriteLine($"## evening2 {St()} t{Time.time}");
        Play.Do("press Recap/nextDayButton");
        System.Console.WriteLine($"## dlg {DialogueManager.Instance.currentDialogueData?.key}");
        Play.Do("press DialogueBox/panel/nextButton", "wait 3");
        EndDay();
        Play.Do("press Recap/nextDayButton");
        System.Console.WriteLine($"## dlg {DialogueManager.Instance.currentDialogueData?.key}");
        Play.Do("press DialogueBox/panel/nextButton", "wait 3");
        EndDay();
        Play.Do("press Recap/nextDayButton");
        System.Console.WriteLine($"## dlg {DialogueManager.Instance.currentDialogueData?.key}  t{Time.time}");
        File.WriteAllText("/tmp/rt/f1.out", Play.output);
    }

    static System.Text.StringBuilder sb = new();
    static void L(string x){ sb.AppendLine(x); File.WriteAllText("/tmp/rt/log.out", sb.ToString()); }
    static string Keys() => string.Join(" ", new[]{"Food","CurrentZone","EcologicalScore","Interactable_Rock","Recipe_WoodToPlank","Interactable_Bush"}.Select(k => k + "=" + (PlayerPrefs.HasKey(k) ? PlayerPrefs.GetInt(k).ToString() : "-")));
    [Fact]
    public void Sv()
    {
        string path = Path.Combine(Path.GetTempPath(), "rt_prefs_" + System.Guid.NewGuid() + ".txt");
        var opt = new HostOptions { prefs = path };
        Play.Start(opt);
        L($"## menu cont {UnityEngine.Object.FindObjectOfType<LevelSelectionInterface>().continueButton.gameObject.activeSelf} {Keys()}");
        Play.Do("press Menu/startButton", "wait 3", "press DialogueBox/panel/nextButton", "press DialogueBox/panel/nextButton", "wait 8");
        L($"## after new {Keys()}");
        GameManager.Instance.CHEAT_AddFood(4);
        ScoreManager.Instance.SetEcologicalRating(-5);
        InteractableManager.Instance.DiscoverInteractable(kinds["Rock"]);
        InteractableManager.Instance.discoveredCraftPlantRecipes.Add(gameSettings.recipes[0]);
        Play.Do("key ctrl+F3", "wait 5");
        L($"## after next zone {Keys()} {File.Exists(path)}");
        Play.Start(opt);
        L($"## menu2 cont {UnityEngine.Object.FindObjectOfType<LevelSelectionInterface>().continueButton.gameObject.activeSelf} {Keys()}");
        Play.Do("press Menu/continueButton", "wait 3");
        L($"## cont food {GameManager.Instance.resourceInventory.GetResourceAmount(ResourceType.Food)} eco {ScoreManager.Instance.currentEcologicalScore} zone {GameManager.Instance.currentZoneIndex} {LevelManager.Instance.currentLoadedLevel?.name} disc {string.Join(",", InteractableManager.Instance.discoveredInteractables.Select(d=>d.name))} rec {InteractableManager.Instance.discoveredCraftPlantRecipes.Count} {Keys()}");
        Play.Start(opt);
        Play.Do("press Menu/startButton");
        L($"## newgame {Keys()}");
        Play.Do("wait 3");
        L($"## newgame2 {Keys()} food {GameManager.Instance.resourceInventory.GetResourceAmount(ResourceType.Food)} eco {ScoreManager.Instance.currentEcologicalScore}");
        File.WriteAllText("/tmp/rt/sv.out", Play.output);
        File.Delete(path);
    }

    static string Mods(int u) => string.Join(",", Play.Unit(u).currentInteractableSpeedModifiers.Select(kv => kv.Key.name + "=" + kv.Value));
    [Fact]
    public void Ab()
    {
        Play.NewGame();
        Play.Do("key ctrl+F1", "press CrewList/crewButton1/mainButton", "click 5 5", "press TaskPanel/confirmButton", "click 6 4", "press TaskPanel/confirmButton", "click 7 5", "press TaskPanel/confirmButton",
           "press CrewList/crewButton0/mainButton", "click 5 1", "press TaskPanel/confirmButton", "click 3 2", 
           "press CrewList/crewButton2/mainButton", "click 4 2", "press TaskPanel/confirmButton", "click 2 3",
           "press CrewList/crewButton3/mainButton", "click 3 3", "press TaskPanel/confirmButton", "click 1 2", "press HUD/startDayButton");
        for (int i=0;i<120 && GameManager.Instance.currentPhase != GamePhase.Evening;i++){ Play.Do("wait 0.1"); if (GameManager.Instance.currentPhase == GamePhase.NewEntries) Play.Do("click 0 0");
          L($"## t{Time.time:0.00} {GameManager.Instance.currentPhase} " + string.Join(" | ", CrewManager.Instance.units.Select(u => $"{u.name} {u.state} {u.transform.position.x:0.0},{u.transform.position.z:0.0} c:{u.carriedResource?.name} v{u.unitMovements.aiPath.maxSpeed}")) + " bo " + Mods(1)); }
        Play.Do("wait 0.5", "press Recap/nextDayButton", "press DialogueBox/panel/nextButton", "wait 3");
        L($"## morning {GameManager.Instance.currentPhase} bo {Mods(1)}");
        Play.Do("press HUD/startDayButton", "wait 0.5");
        L($"## day2 {GameManager.Instance.currentPhase} bo {Mods(1)}");
        File.WriteAllText("/tmp/rt/ab.out", Play.output);
    }

    static string Slots(InteractableCraftPlant ws) => string.Join(",", ws.ghostResources.Select(g => g.canBeQueued + ":" + g.GetResourceGivenSO()?.name + ":" + g.isHidingPreview));
    [Fact]
    public void Cs()
    {
        Play.NewGame();
        var b = BoardControllerManager.Instance; var ws = Play.Piece<InteractableCraftPlant>(6, 1);
        Play.Do("press CrewList/crewButton0/mainButton", "click 5 1", "press TaskPanel/confirmButton", "click 6 1", "press TaskPanel/confirmButton");
        L($"## ada {Slots(ws)} {ws.CanBeQueued()} {Q(0)}");
        Play.Do("press CrewList/crewButton1/mainButton", "click 0 4", "press TaskPanel/confirmButton", "click 6 1", "press TaskPanel/confirmButton");
        L($"## bo {Slots(ws)} {ws.CanBeQueued()} {Q(1)} {b.controllerState}");
        Play.Do("click 3 2");
        L($"## bo drop {Slots(ws)} {ws.CanBeQueued()} {Q(1)} {b.controllerState}");
        Play.Do("press CrewList/crewButton2/mainButton", "click 6 1");
        L($"## cy {b.controllerState} {b.currentSelectedInteractable?.name}");
        Play.Do("press CrewList/crewButton0/mainButton", "click 5 1", "press TaskPanel/cancelButton");
        L($"## ada cancel {b.controllerState} {Q(0)} {Slots(ws)} {ws.CanBeQueued()}");
        InteractableManager.Instance.discoveredCraftPlantRecipes.Add(gameSettings.recipes[0]);
        Play.Do("press CrewList/crewButton2/mainButton", "click 5 1", "press TaskPanel/confirmButton", "click 6 1", "press TaskPanel/confirmButton");
        L($"## cy {b.controllerState} {Q(2)} {Slots(ws)} {ws.CanBeQueued()}");
    }
    [Fact]
    public void Fg()
    {
        Play.NewGame();
        var b = BoardControllerManager.Instance; var g = Play.Piece<InteractableFertileGround>(4, 4); var tile = g.tile;
        Play.Do("press CrewList/crewButton2/mainButton", "click 5 3", "press TaskPanel/confirmButton", "click 4 4", "press TaskPanel/confirmButton");
        var seed = g.GetPlantedSeed();
        L($"## queued {Q(2)} tile {tile.interactable?.name} seed {seed?.name} ci {seed?.canInteract} col {g.collidersGo.activeSelf} {b.controllerState}");
        Play.Do("click 5 3", "press TaskPanel/cancelButton");
        L($"## cancel {Q(2)} tile {tile.interactable?.name} seed {g.GetPlantedSeed()?.name} act {seed.gameObject.activeSelf} col {g.collidersGo.activeSelf} {b.controllerState} q {string.Join(",", g.unitsQueueing)}");
        Play.Do("click 5 3", "press TaskPanel/confirmButton", "click 4 4", "press TaskPanel/confirmButton");
        var seed2 = g.GetPlantedSeed();
        L($"## requeue {Q(2)} tile {tile.interactable?.name} {seed2 != seed}");
        GameManager.Instance.CHEAT_AddDayDuration(-29);
        EndDay(); Play.Do("wait 0.2");
        L($"## evening {GameManager.Instance.currentPhase} tile {tile.interactable?.name} seed {g.GetPlantedSeed()?.name} act {seed2.gameObject.activeSelf} col {g.collidersGo.activeSelf} {g.state}");
    }
}
