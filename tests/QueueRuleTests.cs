using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static HostAssets;

/// <summary>
/// Rules of the task queues and of the board's selection: follow-ups and their dependencies, dequeue
/// cascades, bulk groups, refused clicks, the craft plant's slots and the fertile ground's reset.
/// </summary>
public class QueueRuleTests
{
    [Fact]
    public void FollowUpGoesRightAfterItsSourceAndDequeuingTheSourceCascades()
    {
        Play.NewGame();
        var workshop = Play.Piece<InteractableCraftPlant>(6, 1);
        // Tree (wood) waits for a follow-up; the fertile ground refuses wood, so it is queued after the tree without a
        // dependency; cancelling the chosen workshop returns to waiting on the tree, so the workshop is inserted before
        // the fertile ground.
        Play.Do(Steps.Select(0), "click 5 1", Steps.Confirm, "click 4 4", Steps.Confirm, "click 6 1", "press TaskPanel/cancelButton");
        Assert.Equal(ControllerPhaseState.WaitingForFollowUpTask, BoardControllerManager.Instance.controllerState);
        Play.Do("click 6 1", Steps.Confirm);
        List<GameAction> queue = Steps.Queue(0);
        Assert.Equal(new[] { "Tree", "Workshop", "FertileGround" }, queue.Select(action => action.interactable.name));
        Assert.Same(queue[0], queue[1].dependencyGameAction);
        Assert.Null(queue[2].dependencyGameAction);

        Play.Do("click 5 1", "press TaskPanel/cancelButton");
        Assert.Equal(new[] { "FertileGround" }, Steps.Queue(0).Select(action => action.interactable.name));
        Assert.Empty(workshop.unitsQueueing);
        Assert.All(workshop.ghostResources, slot => Assert.False(slot.canBeQueued));
    }

    [Fact]
    public void BulkGroupIsOneActionReorderedAndDequeuedFromAnyMember()
    {
        Play.NewGame();
        InteractableDynamicBulk[] weeds = new[] { 5, 6, 7 }.Select(x => Play.Piece<InteractableDynamicBulk>(x, 5)).ToArray();
        Play.Do(Steps.Select(1), "click 5 5", Steps.Confirm);
        GameAction action = Assert.Single(Steps.Queue(1));
        // The clicked member goes first and its neighbour second.
        Play.Do("click 6 5");
        Assert.Equal(new[] { weeds[1], weeds[2], weeds[0] }, action.interactables);
        Play.Do("press TaskPanel/cancelButton");
        Assert.Empty(Steps.Queue(1));
        Assert.All(weeds, piece => Assert.Empty(piece.unitsQueueing));
    }

    [Fact]
    public void IllegalSelectionsAreRefused()
    {
        Play.NewGame();
        BoardControllerManager board = BoardControllerManager.Instance;
        // An empty craft slot cannot be queued; the ship with nothing to drop is ignored.
        Play.Do(Steps.Select(2), "click 6 1.35", "click 1 2");
        Assert.Null(board.currentSelectedInteractable);
        Assert.Equal(ControllerPhaseState.UnitSelected, board.controllerState);
        // Wood cannot go to the ship, nor on the tiles next to it; other units cannot be picked meanwhile.
        Play.Do("click 5 1", Steps.Confirm, "click 1 2", "click 2 2", "click 1 3", Steps.Select(0), "click 3 0");
        Assert.Equal(ControllerPhaseState.WaitingForFollowUpTask, board.controllerState);
        Assert.Same(Play.Unit(2), board.currentSelectedUnit);
        Assert.Null(Steps.Queue(2).Single().tileToDropResource);
        // A berry is accepted by the ship.
        Play.Do("press TaskPanel/cancelButton", "click 0 4", Steps.Confirm, "click 1 2");
        Assert.Same(GameManager.Instance.ship.tile, Steps.Queue(2).Single().tileToDropResource);
        Assert.Equal(ControllerPhaseState.UnitSelected, board.controllerState);
    }

    [Fact]
    public void ChosenSubTaskWaitsForItsDropAndItsBerryFeeds()
    {
        Play.NewGame();
        Play.Do(Steps.Select(1), "click 4 2", Steps.Confirm);
        Assert.Same(Play.Piece<InteractableMultiple>(4, 2).interactables[0], BoardControllerManager.Instance.currentSelectedInteractable);
        Play.Do("click 1 2");
        Assert.Same(GameManager.Instance.ship.tile, Steps.Queue(1).Single().tileToDropResource);
        // 3 food and the berry, 3 eaten.
        Steps.EndDay();
        Assert.Equal(1, Steps.Food);
    }

    [Fact]
    public void CraftSlotsAreReservedPerUnitFreedAndReused()
    {
        Play.NewGame();
        var workshop = Play.Piece<InteractableCraftPlant>(6, 1);
        InteractableGhostResource[] slots = workshop.ghostResources;
        Play.Do(Steps.Select(0), "click 5 1", Steps.Confirm, "click 6 1", Steps.Confirm);
        Assert.Equal((plank, true), (slots[0].GetResourceGivenSO(), slots[0].isHidingPreview));
        // A berry matches no recipe: the slot previews the berry itself; both slots taken, the workshop is refused.
        Play.Do(Steps.Select(1), "click 0 4", Steps.Confirm, "click 6 1", Steps.Confirm);
        Assert.Equal(berry, slots[1].GetResourceGivenSO());
        Play.Do(Steps.Select(2), "click 6 1");
        Assert.Null(BoardControllerManager.Instance.currentSelectedInteractable);
        Play.Do(Steps.Select(0), "click 5 1", "press TaskPanel/cancelButton");
        Assert.False(slots[0].canBeQueued);
        // The freed slot is reused; a recipe of the same name counts as discovered, so the plank is shown.
        InteractableManager.Instance.discoveredCraftPlantRecipes.Add(Make<CraftPlantRecipe_ScriptableObject>("WoodToPlank"));
        Play.Do(Steps.Select(2), "click 5 1", Steps.Confirm, "click 6 1", Steps.Confirm);
        Assert.Equal((true, plank, false), (slots[0].canBeQueued, slots[0].GetResourceGivenSO(), slots[0].isHidingPreview));
    }

    [Fact]
    public void FertileGroundIsResetWhenThePlannedSeedIsRemovedOrNotPlanted()
    {
        Play.NewGame();
        var ground = Play.Piece<InteractableFertileGround>(4, 4);
        Tile tile = ground.tile;
        Play.Do(Steps.Select(2), "click 5 3", Steps.Confirm, "click 4 4", Steps.Confirm);
        InteractablePlantedSeed sprout = ground.GetPlantedSeed();
        Assert.Same(sprout, tile.interactable);
        Assert.False(sprout.canInteract);
        Assert.False(ground.collidersGo.activeSelf);
        // Dequeuing the seed bush dequeues the planting that depends on it.
        Play.Do("click 5 3", "press TaskPanel/cancelButton");
        Assert.Empty(Steps.Queue(2));
        AssertReset(ground, tile, sprout);
        // A one-second day ends before the seed is planted.
        Play.Do("click 5 3", Steps.Confirm, "click 4 4", Steps.Confirm);
        sprout = ground.GetPlantedSeed();
        GameManager.Instance.CHEAT_AddDayDuration(-29);
        Steps.EndDay();
        AssertReset(ground, tile, sprout);
    }

    private static void AssertReset(InteractableFertileGround ground, Tile tile, InteractablePlantedSeed sprout)
    {
        Assert.Same(ground, tile.interactable);
        Assert.Null(ground.GetPlantedSeed());
        Assert.False(sprout.gameObject.activeSelf);
        Assert.True(ground.collidersGo.activeSelf);
        Assert.Equal(InteractableState.Waiting, ground.state);
    }
}
