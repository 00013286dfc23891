using System.Linq;
using UnityEngine;
using Xunit;
using static HostAssets;

/// <summary>
/// Rules of the day: who eats, what the hungry may do, overtime, the abilities' multipliers and the evening
/// dialogue's pick and cooldown.
/// </summary>
public class DayRuleTests
{
    private static UnitState[] States => CrewManager.Instance.units.Take(CrewManager.Instance.availableUnitCount).Select(unit => unit.state).ToArray();

    /// <summary>Runs the day frame by frame; the units' states in its last frame.</summary>
    private static UnitState[] LastStatesOfTheDay()
    {
        UnitState[] states = States;
        for (int i = 0; i < 900 && GameManager.Instance.currentPhase == GamePhase.Day; i++)
        {
            states = States;
            Play.Do("wait 0.034");
        }
        return states;
    }

    [Fact]
    public void HungryUnitsCannotBeSelectedAndSkipTheDay()
    {
        Play.NewGame();
        GameManager.Instance.RemoveResource(ResourceType.Food, 2);
        Steps.EndDay();
        Assert.Equal(new[] { UnitState.WaitingForDay, UnitState.Hungry, UnitState.Hungry }, States);
        Steps.NextDay();
        Play.Do(Steps.Select(1), "click 4 0");
        Assert.Null(BoardControllerManager.Instance.currentSelectedUnit);
        // The day ends, before its time is up, once Ada is back: the hungry ones never start it.
        Play.Do(Steps.Select(0), "click 2 4", Steps.Confirm, "press HUD/startDayButton");
        Steps.Until(GamePhase.EndOfDay);
        Assert.Equal(new[] { UnitState.DoneForTheDay, UnitState.Hungry, UnitState.Hungry }, States);
        Assert.True(GameManager.Instance.timer.currentTime > 0);
    }

    [Fact]
    public void PauseMenuRestartDropsTheDaysTasksAndTimer()
    {
        Play.NewGame();
        Play.Do(Steps.Select(0), "click 2 4", Steps.Confirm, "press HUD/startDayButton", "wait 2", "press HUD/pauseButton", "press PauseMenu/restartButton",
            "wait 3", "press DialogueBox/panel/nextButton", "press DialogueBox/panel/nextButton", "wait 8");
        Assert.Equal(GamePhase.Morning, GameManager.Instance.currentPhase);
        Assert.Empty(Steps.Queue(0));
        // The old day's timer would have run out by now.
        Play.Do("wait 20");
        Assert.Equal(GamePhase.Morning, GameManager.Instance.currentPhase);
        // With the ship piece brought back, a restart still reloads this area.
        Play.Do(Steps.Select(1), "click 7 0", Steps.Confirm, "click 1 2", "press HUD/startDayButton", "wait 10");
        Assert.True(GameManager.Instance.AreAllObjectivesCompleted());
        Play.Do("press HUD/pauseButton", "press PauseMenu/restartButton", "wait 3");
        Assert.Equal((1, "Valley"), (GameManager.Instance.currentZoneIndex, LevelManager.Instance.currentLoadedLevel.name));
    }

    [Fact]
    public void EveningDialogueFollowsTheFirstFlagAndFallsBackWhileOnCooldown()
    {
        Play.NewGame();
        GameManager.Instance.RemoveResource(ResourceType.Food, 2);
        // Every evening someone is hungry (food for one unit each day); the hungry flag comes before the
        // low food and the neutral impact ones. Its one dialogue rests for two day changes.
        string[] keys = new string[3];
        for (int day = 0; day < 3; day++)
        {
            if (day > 0) GameManager.Instance.CHEAT_AddFood(1);
            Steps.EndDay();
            Play.Do("press Recap/nextDayButton");
            keys[day] = DialogueManager.Instance.currentDialogueData.key;
            Play.Do("press DialogueBox/panel/nextButton", "wait 3");
        }
        Assert.Equal(new[] { "Dialogues/HungryCrew_0", "Dialogues/Default_0", "Dialogues/HungryCrew_0" }, keys);
    }

    [Fact]
    public void OvertimeFinishesOnlyWorkPastTheThresholdUnlessTheUnitMayWorkOvertime()
    {
        Play.NewGame();
        GameManager.Instance.CHEAT_AddDayDuration(-28.2f);
        InteractableDynamic[] tasks = { Play.Piece<InteractableDynamic>(6, 4), Play.Piece<InteractableDynamic>(5, 1),
            Play.Piece<InteractableMultiple>(4, 2).interactables[1], Play.Piece<InteractableDynamic>(0, 4) };
        // Bo (may work overtime) the rock; Cy the tree; Ada the ruins' clearing; Dan walks to the bush.
        Play.Do("key ctrl+F1", Steps.Select(1), "click 6 4", Steps.Confirm, Steps.Select(2), "click 5 1", Steps.Confirm, "click 4 1",
            Steps.Select(0), "click 4 2", "press TaskPanel/confirmSecondButton", Steps.Select(3), "click 0 4", Steps.Confirm, "click 1 2",
            "press HUD/startDayButton");
        Assert.Equal(new[] { UnitState.Interacting, UnitState.Interacting, UnitState.Interacting, UnitState.Moving }, LastStatesOfTheDay());
        Steps.Until(GamePhase.Evening);
        Assert.Equal(new[] { InteractableState.Done, InteractableState.Done, InteractableState.Waiting, InteractableState.Waiting },
            tasks.Select(task => task.state));
    }

    /// <summary>
    /// Ada carries the wreck's ship piece towards the ship when the day ends: five path points left (the threshold of
    /// three, widened by one and by two for the ship) go on, six do not.
    /// </summary>
    [Theory]
    [InlineData(5.4f, true)]
    [InlineData(4.8f, false)]
    public void OvertimeCarriesToTheShipOnlyOnAShortPath(float day, bool delivered)
    {
        Play.NewGame();
        GameManager.Instance.CHEAT_AddDayDuration(day - 30);
        Play.Do(Steps.Select(0), "click 7 0", Steps.Confirm, "click 1 2", "press HUD/startDayButton");
        Assert.Equal(UnitState.Moving, LastStatesOfTheDay()[0]);
        Assert.Equal(shipPiece, Play.Unit(0).carriedResource);
        Steps.Until(GamePhase.EndOfDay);
        Assert.Equal(delivered, GameManager.Instance.shipPiecesObtainedInThisArea.Count == 1);
        Assert.Equal(!delivered, Object.FindObjectsOfType<InteractableDroppedResource>().Any());
    }

    /// <summary>The workshop holds Processing through the craft, which counts as one task.</summary>
    [Fact]
    public void CraftIsProcessedAndCountedOnce()
    {
        Play.NewGame();
        var workshop = Play.Piece<InteractableCraftPlant>(6, 1);
        Play.Do(Steps.Select(0), "click 5 1", Steps.Confirm, "click 6 1", Steps.Confirm, "press HUD/startDayButton");
        for (int i = 0; i < 600 && workshop.state is InteractableState.Waiting or InteractableState.UnitInteracting; i++) Play.Do("wait 0.034");
        Assert.Equal(InteractableState.Processing, workshop.state);
        Steps.Until(GamePhase.Evening);
        // The tree and the workshop.
        Assert.Equal("2", Object.FindObjectOfType<RecapEfficiencyInterface>().tasksCompletedCountText.text);
    }

    [Fact]
    public void GrowthAbilityOnAGroundWithoutASeedLetsTheDayEnd()
    {
        Play.NewGame();
        // The ground refuses the wood when it finishes and empties Cy's hands; then she takes the berry to the ship.
        Play.Do(Steps.Select(2), "click 5 1", Steps.Confirm, "click 4 4", Steps.Confirm, "click 0 4", Steps.Confirm, "click 1 2");
        Steps.EndDay();
        Assert.Equal(Play.Unit(2).unitMovements.baseSpeed, Play.Unit(2).unitMovements.aiPath.maxSpeed);
    }

    [Fact]
    public void AbilityMultipliersAreUndoneWhenTheyEnd()
    {
        Play.NewGame();
        // A boost that ends between two frames.
        Play.Unit(0).GetComponentInChildren<MemberSpeedBoostAbility>().speedBoostDuration = 1.01f;
        var workshop = Play.Piece<InteractableCraftPlant>(6, 1);
        Unit bo = Play.Unit(1);
        // Ada cuts the wood that Cy takes to the workshop; Bo weeds then breaks the rock. Ada and Bo touch on their way.
        Play.Do(Steps.Select(0), "click 5 1", Steps.Confirm, "click 3 2", Steps.Select(2), "click 3 2", Steps.Confirm, "click 6 1", Steps.Confirm,
            Steps.Select(1), "click 5 5", Steps.Confirm, "click 6 4", Steps.Confirm, "press HUD/startDayButton", "wait 0.5");
        Assert.Equal(4f, bo.unitMovements.aiPath.maxSpeed);
        // Bo's weeds combo is undone when he turns to the rock; his own rock modifier stays.
        for (int i = 0; i < 300 && !(bo.state == UnitState.Interacting && bo.currentGameAction.interactable.name == "Rock"); i++) Play.Do("wait 0.034");
        Assert.Equal(1f, bo.currentInteractableSpeedModifiers[kinds["Weeds"]]);
        Assert.Equal(0.7f, bo.currentInteractableSpeedModifiers[kinds["Rock"]]);
        // Cy's faster craft lasts one craft; the boost of the contact has run out.
        Steps.Until(GamePhase.EndOfDay);
        Assert.True(workshop.ghostResources[0].isResourceDropped);
        Assert.Equal(1f, workshop.nextCraftingSpeedMultiplier);
        Assert.All(CrewManager.Instance.units.Take(3), unit => Assert.Equal(2f, unit.unitMovements.aiPath.maxSpeed));
        // A new day without a combo leaves Bo's own rock modifier as it is.
        Steps.EndDay();
        Steps.NextDay();
        Play.Do("press HUD/startDayButton");
        Assert.Equal(0.7f, bo.currentInteractableSpeedModifiers[kinds["Rock"]]);
    }
}
