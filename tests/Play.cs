using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the host example with the same typed lines a player gives it, and keeps what it printed.
/// </summary>
public static class Play
{
    private static StringWriter _output = new StringWriter();

    /// <summary>What the host and the game printed since the last Start.</summary>
    public static string output => _output.ToString();

    public static void Start(HostOptions options = null)
    {
        _output = new StringWriter();
        Console.SetOut(_output);
        Host.Start(options ?? new HostOptions());
    }

    public static void Do(params string[] lines)
    {
        foreach (string line in lines) Host.Run(line);
    }

    /// <summary>Starts a new game without the tutorial and reads the opening dialogue through to Morning.</summary>
    public static void NewGame(HostOptions options = null)
    {
        Start(options);
        Do("press Menu/startButton", "wait 3", "press DialogueBox/panel/nextButton", "press DialogueBox/panel/nextButton", "wait 8");
        Assert.Equal(GamePhase.Morning, GameManager.Instance.currentPhase);
    }

    public static Unit Unit(int index) => CrewManager.Instance.units[index];

    public static T Piece<T>(int x, int z) where T : InteractableBase =>
        UnityEngine.Object.FindObjectsOfType<T>().First(piece => piece.tile && piece.tile.mapCoordinates == new Vector2Int(x, z));
}

/// <summary>Input lines and phase waits shared by the tests.</summary>
internal static class Steps
{
    public const string Confirm = "press TaskPanel/confirmButton";

    public static string Select(int unit) => $"press CrewList/crewButton{unit}/mainButton";

    public static List<GameAction> Queue(int unit) => GameActionManager.Instance.GetUnitQueuedActions(Play.Unit(unit));

    public static int Food => GameManager.Instance.resourceInventory.GetResourceAmount(ResourceType.Food);

    /// <summary>Waits (clicking through the new-entry cards) until the phase is reached.</summary>
    public static void Until(GamePhase phase, string step = "wait 0.1")
    {
        for (int i = 0; i < 400 && GameManager.Instance.currentPhase != phase; i++)
            Play.Do(GameManager.Instance.currentPhase == GamePhase.NewEntries ? "click 0 0" : step);
        Assert.Equal(phase, GameManager.Instance.currentPhase);
    }

    /// <summary>Starts the day and waits until the recap, and one frame more for the evening's deferred checks.</summary>
    public static void EndDay()
    {
        Play.Do("press HUD/startDayButton");
        Until(GamePhase.Evening);
        Play.Do("wait 0.1");
    }

    public static void NextDay() => Play.Do("press Recap/nextDayButton", "press DialogueBox/panel/nextButton", "wait 3");
}
