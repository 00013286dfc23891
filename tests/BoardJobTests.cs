/*
 * Each test starts a fresh game with Play.NewGame, scripts the player's morning through Play.Do
 * command strings (unit selection, clicks on board coordinates, confirmations, button presses and
 * waits in seconds) and then checks the state of board pieces, units and managers. Play.Piece
 * looks up a piece of the given type at a board coordinate, and the statically imported HostAssets
 * supplies the resources, such as wood, plank, water and the ship piece, that pieces give and
 * units carry. Order matters: tasks are queued before the start-day button is pressed, and the
 * waits let the day run long enough for them to finish.
 */
using System.Linq;
using Pathfinding;
using UnityEngine;
using Xunit;
using static HostAssets;

/// <summary>
/// Each board piece kind used by a unit from its start, the ecology replacement, the abilities.
/// </summary>
public class BoardJobTests
{
    [Fact]
    public void BerryIsBroughtToTheShip()
    {
        Play.NewGame();
        // The ship piece keeps Bo out until after the check.
        Play.Do(Steps.Select(1), "click 3 3", Steps.Confirm, "click 1 2", "click 7 0", Steps.Confirm, "click 1 2", "press HUD/startDayButton", "wait 6");
        // The game starts with 3 food (asserted in FlowJobTests), so 4 means exactly one berry
        // reached the ship.
        Assert.Equal(4, Steps.Food);
        Assert.Equal(InteractableState.Done, Play.Piece<InteractableFruitTree>(3, 3).state);
    }

    [Fact]
    public void CutWoodIsDroppedOnTheChosenTile()
    {
        Play.NewGame();
        // Unit 0 queues the tree at (5, 1), then the click on (4, 1) chooses where the cut wood
        // goes; a ghost piece already stands there before the day starts.
        Play.Do(Steps.Select(0), "click 5 1", Steps.Confirm, "click 4 1");
        var ghost = Play.Piece<InteractableGhostResource>(4, 1);
        Assert.Equal(wood, ghost.GetResourceGivenSO());
        Assert.False(ghost.isResourceDropped);
        Play.Do("press HUD/startDayButton", "wait 6");
        // Once the day has run, the same ghost has received the wood and can be interacted with.
        Assert.True(ghost.isResourceDropped);
        Assert.True(ghost.CanInteract());
    }

    [Fact]
    public void WoodIsCraftedIntoThePlankThatBuildsTheBridge()
    {
        Play.NewGame();
        var bridge = Play.Piece<InteractableBuilderBridge>(7, 3);
        // Wood from the tree goes to the workshop at (6, 1), the click at y 1.35 aims just above
        // the workshop tile, and the last task is the bridge at (7, 3).
        Play.Do(Steps.Select(0), "click 5 1", Steps.Confirm, "click 6 1", Steps.Confirm, "click 6 1.35", Steps.Confirm, "click 7 3", Steps.Confirm);
        // The workshop's first output ghost names the plank while it is still morning.
        Assert.Equal(plank, Play.Piece<InteractableCraftPlant>(6, 1).ghostResources[0].GetResourceGivenSO());
        Play.Do("press HUD/startDayButton", "wait 15");
        Assert.Contains(InteractableManager.Instance.discoveredCraftPlantRecipes, recipe => recipe.resourceOut == plank);
        Assert.Equal(InteractableState.Done, bridge.state);
        // A finished bridge sets its graph update to the walkable pathfinding tag from Constants.
        Assert.Equal(new PathfindingTag(Constants.walkablePathfindingTagIndex), bridge.graphUpdateScene.setTag);
    }

    [Fact]
    public void SpringGivesWaterAndRuinsQueueTheChosenTask()
    {
        Play.NewGame();
        var ruins = Play.Piece<InteractableMultiple>(4, 2);
        // The second confirm button queues the ruins' second interactable, so index 0 stays empty
        // and index 1 holds unit 0.
        Play.Do(Steps.Select(0), "click 0 5", Steps.Confirm, "click 4 2", "press TaskPanel/confirmSecondButton");
        Assert.Empty(ruins.interactables[0].unitsQueueing);
        Assert.Contains(Play.Unit(0), ruins.interactables[1].unitsQueueing);
        Play.Do("press HUD/startDayButton", "wait 10");
        Assert.True(Play.Unit(0).unitAttributes.HasAttribute(water, out _));
        Assert.Equal(InteractableState.Done, ruins.interactables[1].state);
        // With its chosen task done, the ruins can be queued again.
        Assert.True(ruins.CanBeQueued());
    }

    [Fact]
    public void OneClickQueuesTheWeedsAndRockAndPollutionAreCleared()
    {
        Play.NewGame();
        InteractableDynamic[] pieces = { Play.Piece<InteractableDynamic>(6, 4), Play.Piece<InteractableDynamic>(2, 4) };
        var weeds = Object.FindObjectsOfType<InteractableDynamicBulk>();
        Play.Do(Steps.Select(1), "click 5 5", Steps.Confirm, "click 6 4", Steps.Confirm, Steps.Select(0), "click 2 4", Steps.Confirm);
        // One click on (5, 5) queues unit 1 on every bulk weed piece found in the scene.
        Assert.All(weeds, piece => Assert.Contains(Play.Unit(1), piece.unitsQueueing));
        // The bulk weeds count as one queued action, so the weeds plus the rock give 2.
        Assert.Equal(2, GameActionManager.Instance.GetUnitQueuedActions(Play.Unit(1)).Count);
        Play.Do("press HUD/startDayButton", "wait 12");
        Assert.All(weeds.Concat(pieces), piece => Assert.Equal(InteractableState.Done, piece.state));
    }

    [Fact]
    public void PlantedSeedGrowsOvernightAndIsHarvested()
    {
        Play.NewGame();
        var ground = Play.Piece<InteractableFertileGround>(4, 4);
        Play.Do(Steps.Select(1), "click 5 3", Steps.Confirm, "click 4 4", Steps.Confirm, "press HUD/startDayButton", "wait 10");
        InteractablePlantedSeed sprout = ground.GetPlantedSeed();
        Assert.True(sprout.canInteract);
        Assert.False(sprout.isRipe);
        // Each click with a 0.6 s wait moves past one card until the evening, capped at 20 tries.
        for (int i = 0; i < 20 && GameManager.Instance.currentPhase != GamePhase.Evening; i++) Play.Do("click 0 0", "wait 0.6");
        Play.Do("press Recap/nextDayButton", "press DialogueBox/panel/nextButton", "wait 3");
        Assert.Equal(GamePhase.Morning, GameManager.Instance.currentPhase);
        Assert.True(sprout.isRipe);
        Play.Do(Steps.Select(1), "click 4 4", Steps.Confirm, "click 1 2", "press HUD/startDayButton", "wait 5.5");
        Assert.Equal(1, GameManager.Instance.resourceInventory.GetResourceAmount(ResourceType.Food));
        Assert.False(sprout.gameObject.activeSelf);
        Assert.Null(ground.GetPlantedSeed());
        // After the harvest the ground has no seed and is again the tile's interactable.
        Assert.Same(ground, ground.tile.interactable);
    }

    [Theory]
    [InlineData(false, "Bush")]
    [InlineData(true, "DryBush")]
    public void NextZoneBushesFollowTheEcology(bool lower, string kind)
    {
        Play.NewGame();
        // The cheat panel behind the pause menu lowers the ecological impact before the zone
        // changes.
        if (lower)
            Play.Do("press HUD/pauseButton", "type PauseMenu/passwordInputField 12345", "press PauseMenu/cheatButton", "press CheatPanel/decreaseEcologicalImpactButton");
        Play.Do("key ctrl+F3", "wait 12");
        Assert.Equal(new[] { kind, kind }, Object.FindObjectsOfType<InteractableDynamic>().Where(piece => piece.interactableSO.name.EndsWith("Bush")).Select(piece => piece.interactableSO.name));
        // A restart of the zone leaves one piece a tile.
        Play.Do("key ctrl+F6", "wait 12");
        // Still 2 after the restart, so restarting does not add bushes.
        Assert.Equal(2, Object.FindObjectsOfType<InteractableDynamic>().Count(piece => piece.interactableSO.name.EndsWith("Bush")));
    }

    [Fact]
    public void EachAbilityShowsInTheDay()
    {
        Play.NewGame();
        var workshop = Play.Piece<InteractableCraftPlant>(6, 1);
        var ground = Play.Piece<InteractableFertileGround>(4, 4);
        // ctrl+F1 comes first so that the fourth unit can be selected later.
        Play.Do("key ctrl+F1", Steps.Select(1), "click 5 5", Steps.Confirm, Steps.Select(0), "click 6 4", Steps.Confirm,
            Steps.Select(2), "click 5 1", Steps.Confirm, "click 6 1", Steps.Confirm, "click 5 3", Steps.Confirm, "click 4 4", Steps.Confirm,
            Steps.Select(3), "click 7 0", Steps.Confirm, "click 1 2", "press HUD/startDayButton", "wait 1");
        // Ada's speed boost on contact with Bo.
        Assert.Equal(4f, Play.Unit(0).unitMovements.aiPath.maxSpeed);
        // 4 is twice the 2 seen once the boost ends in DayRuleTests.
        Assert.Equal(4f, Play.Unit(1).unitMovements.aiPath.maxSpeed);
        Play.Do("wait 4");
        // Cy's faster craft; Dan carries the ship piece at full speed.
        Assert.Equal(2f, workshop.nextCraftingSpeedMultiplier);
        Assert.Equal(shipPiece, Play.Unit(3).carriedResource);
        // Carrying the ship piece, unit 3 still moves at 2, the speed units have without a boost.
        Assert.Equal(2f, Play.Unit(3).unitMovements.aiPath.maxSpeed);
        Play.Do("wait 4");
        // Bo's third weeds in a row; Cy's planting skips a growth day.
        Assert.Equal(0.5f, Play.Unit(1).currentInteractableSpeedModifiers[kinds["Weeds"]]);
        Assert.Equal(1, ground.GetPlantedSeed().currentCycle);
    }
}
