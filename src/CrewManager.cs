/*
 * Keeps the crew roster: a list of units matched by index with the scriptable definitions, a count
 * of available units, the units placed in the ship, and each unit's activity rate for the current
 * day. RegisterUnit builds the roster. Availability is then raised or lowered toward the loaded
 * zone's unit count, and available units stay at the front indices that most loops read. Game
 * phase changes drive the daily cycle. Morning readies a unit, Day resets the daily tallies, done
 * reports from units end the day, and EndOfDay runs a coroutine that feeds units from the food
 * stock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[DefaultExecutionOrder(-90)]
public class CrewManager : Singleton<CrewManager>
{
    /// <summary>
    /// The handler receives the new count first and the old count second.
    /// </summary>
    public delegate void IntIntHandler(int current, int previous);
    public event IntIntHandler AvailableUnitCountUpdated;

    /// <summary>
    /// Positions match the units list: the unit at index i uses unitsSO[i], and IndexOf resolves
    /// the pairing in both directions.
    /// </summary>
    public List<Unit_ScriptableObject> unitsSO;
    public List<Unit> units { get; } = new List<Unit>();

    /// <summary>
    /// Holds units placed in the ship; MoveUnitToShip and MoveUnitOutsideOfShip keep it in step
    /// with each unit's isInsideShip flag.
    /// </summary>
    public readonly List<Unit> unitsInShip = new List<Unit>();

    private readonly List<UnitSpawnPoint> _unitSpawnPoints = new List<UnitSpawnPoint>();
    /// <summary>
    /// Keyed by each definition's localization path and filled in Awake.
    /// </summary>
    private readonly Dictionary<string, Unit_ScriptableObject> _unitScriptableObjects =
        new Dictionary<string, Unit_ScriptableObject>();
    /// <summary>
    /// Holds units that reported finishing today; as a set it ignores repeated reports from the
    /// same unit.
    /// </summary>
    private readonly HashSet<Unit> _unitsDone = new HashSet<Unit>();

    /// <summary>
    /// Holds the fraction computed when each unit reported done; every unit is reset to 0 at the
    /// start of each Day.
    /// </summary>
    private readonly Dictionary<Unit, float> _activityRatePerUnit = new Dictionary<Unit, float>();

    private int _availableUnitCount;
    public int availableUnitCount
    {
        get { return _availableUnitCount; }
        // Every assignment raises AvailableUnitCountUpdated, even when the value is unchanged.
        private set
        {
            int previousAvailableUnitCount = _availableUnitCount;
            _availableUnitCount = value;
            AvailableUnitCountUpdated?.Invoke(_availableUnitCount, previousAvailableUnitCount);
        }
    }

    public readonly HashSet<Unit> savedUnitsToday = new HashSet<Unit>();

    public int foodConsumedToday { get; private set; }
    public bool haveUnitsEaten { get; private set; }

    public CustomDelegates.VoidHandler UnitsInShipValueChanged;

    public void UpdateUnitCountToZone()
    {
        // Re-places the units that are already available before the count changes; units added
        // afterwards are placed by AddAvailableUnit.
        for (int i = 0; i < availableUnitCount; i++) { MoveUnitToSpawnPoint(i); }

        // The target is the zone's outside count plus its inside count. With 2 available, 1
        // outside and 2 inside, one unit is added; with 4 available, one is removed.
        int unit_count = Singleton<LevelManager>.Instance.currentLoadedLevel.linkedZone.outsideOfShipUnitCount + 
            Singleton<LevelManager>.Instance.currentLoadedLevel.linkedZone.insideOfShipUnitCount;

        if (availableUnitCount < unit_count) { AddAvailableUnit(unit_count - availableUnitCount); }
        else if (availableUnitCount > unit_count) { RemoveAvailableUnit(availableUnitCount - unit_count); }

        SetAvailableUnitsActive(true);
    }

    public Unit GetUnitLinkedToSO(Unit_ScriptableObject unitSO) { return units[unitsSO.IndexOf(unitSO)]; }
    public Unit_ScriptableObject GetSOLinkedToUnit(Unit unit) { return unitsSO[units.IndexOf(unit)]; }
    public Unit_ScriptableObject GetSOLinkedToUnit(string unit_term)
    {
        return _unitScriptableObjects.GetValueOrDefault(unit_term);
    }
    public void RefreshUnitsQueuedActions()
    {
        foreach (var unit in units) { Singleton<GameActionManager>.Instance.RefreshQueuedActions(unit); }
    }

    /// <summary>
    /// Spawn points pair with units in registration order: the Nth point registered moves the unit
    /// at index N-1, so at least N units must already be registered.
    /// </summary>
    public void RegisterUnitSpawnPoint(UnitSpawnPoint spawn_point)
    {
        _unitSpawnPoints.Add(spawn_point);
        units[_unitSpawnPoints.Count - 1].transform.position = spawn_point.transform.position;
    }

    public void TeleportUnitToSpawnPoint(int unit_index)
    {
        units[unit_index].transform.position = GetSpawnPoint(unit_index).transform.position;
    }

    public void UnregisterUnitSpawnPoint(UnitSpawnPoint spawn_point)
    {
        _unitSpawnPoints.Remove(spawn_point);
    }

    public void UnregisterAllSpawnPoints()
    {
        _unitSpawnPoints.Clear();
    }

    /// <summary>
    /// The index wraps around the registered points, so with 3 points unit 4 uses point 1. With no
    /// points registered the modulo throws DivideByZeroException.
    /// </summary>
    public UnitSpawnPoint GetSpawnPoint(int index) { return _unitSpawnPoints[index % _unitSpawnPoints.Count]; }

    #region ADD / REMOVE AVAILABLE UNIT

    /// <summary>
    /// Duplicate registrations are skipped. A unit's index is its position in units, and the
    /// unitsSO entry at that same position supplies its name, its per-interactable speed
    /// multipliers and the extra specialty components spawned as children.
    /// </summary>
    public void RegisterUnit(Unit unit)
    {
        if (units.Contains(unit)) { return; }

        _activityRatePerUnit.Add(unit, 0f);
        units.Add(unit);
        unit.unitIndex = units.Count - 1;

        Unit_ScriptableObject unitSO = GetSOLinkedToUnit(unit);

        unit.gameObject.name = $"Unit_{unit.unitIndex}_{unitSO.GetTranslatedName()}";

        unit.currentInteractableSpeedModifiers = unitSO.interactableSpeedModifiers
            .ToDictionary(modifier => modifier.interactableScriptableObject, modifier => modifier.multiplier);

        foreach (var additionalSpecialty in unitSO.additionalSpecialties)
        {
            Instantiate(additionalSpecialty, unit.transform).LinkToUnit(unit);
        }

        // Registered units start hidden until AddAvailableUnit activates them.
        unit.gameObject.SetActive(false);
    }

    public void AddUnitToDoneList(Unit unit)
    {
        // Only the first report from each unit counts.
        if (!_unitsDone.Add(unit)) { return; }

        // The rate is (currentDayDuration - timer.currentTime) / currentDayDuration, so a duration
        // of 120 and a current time of 30 give 0.75.
        _activityRatePerUnit[unit] = (Singleton<GameManager>.Instance.currentDayDuration - Singleton<GameManager>.Instance.timer.currentTime)
                                     / Singleton<GameManager>.Instance.currentDayDuration;

        // The day ends once the done set matches the number of active units that are not Hungry;
        // the timer is stopped only if the phase is still Day.
        if (_unitsDone.Count == units.Count(current => current.gameObject.activeSelf && current.state != UnitState.Hungry))
        {
            if (Singleton<GameManager>.Instance.currentPhase == GamePhase.Day)
            {
                Singleton<GameManager>.Instance.StopTimer();
            }

            Singleton<GameManager>.Instance.EndDayPhase();
        }
    }

    /// <summary>
    /// Averages over the first availableUnitCount units, and units that never reported count as 0:
    /// rates of 0.75 and 0 give 0.375.
    /// </summary>
    public float GetAverageActivityRate()
    {
        float averageActivityRate = 0f;
        for (int i = 0; i < availableUnitCount; i++)
        {
            averageActivityRate += _activityRatePerUnit[units[i]];
        }

        return averageActivityRate / availableUnitCount;
    }

    public void RefreshAllUnitsQueuedActions()
    {
        if (Singleton<GameManager>.Instance.currentPhase != GamePhase.Morning)
        {
            return;
        }

        RefreshUnitsQueuedActions();
    }

    private void MoveAllUnitsOutsideOfShip()
    {
        foreach (Unit unit in units) { if (unit.isInsideShip) { MoveUnitOutsideOfShip(unit); } }
    }

    public void ToggleUnitInShip(int index)
    {
        // Ship membership can only change during Morning.
        if (Singleton<GameManager>.Instance.currentPhase != GamePhase.Morning) { return; }

        Unit unit = units[index];

        if (unit.isInsideShip) { MoveUnitOutsideOfShip(unit); }
        else { MoveUnitToShip(unit); }
    }

    private void MoveUnitOutsideOfShip(Unit unit)
    {
        unit.isInsideShip = false;
        unit.gameObject.SetActive(true);
        unitsInShip.Remove(unit);
        UnitsInShipValueChanged?.Invoke();
    }

    private void MoveUnitToShip(Unit unit)
    {
        // Entering the ship hides the unit and clears the current interaction, the unit's queued
        // actions and the selection.
        if (IsShipFull()) { return; }

        unit.isInsideShip = true;
        unit.gameObject.SetActive(false);
        Singleton<BoardControllerManager>.Instance.CancelCurrentInteractable();
        Singleton<GameActionManager>.Instance.DequeueAllGameActionsFromUnit(unit);
        Singleton<BoardControllerManager>.Instance.DeselectCurrentUnit();
        unitsInShip.Add(unit);
        UnitsInShipValueChanged?.Invoke();
    }

    public int GetUnitInShipCount() { return unitsInShip.Count; }

    public bool IsShipFull()
    {
        // Capacity is the zone's inside count, or 0 when no level or zone is loaded, so an empty
        // ship then reports full.
        int ship_capacity = Singleton<LevelManager>.Instance.currentLoadedLevel && Singleton<LevelManager>.Instance.currentLoadedLevel.linkedZone ?
            Singleton<LevelManager>.Instance.currentLoadedLevel.linkedZone.insideOfShipUnitCount : 0;

        return GetUnitInShipCount() == ship_capacity;
    }

    /// <summary>
    /// Activates up to amount Unavailable units, scanning from index 0, and records each one as
    /// saved today. It returns null when amount is 0 or less, when all units are already available,
    /// or when none could be activated. It returns a shorter list when fewer than amount are found.
    /// </summary>
    public List<Unit> AddAvailableUnit(int amount = 1)
    {
        if (availableUnitCount == units.Count || amount <= 0) { return null; }

        List<Unit> unit_refs = new List<Unit>();

        foreach (Unit unit in units)
        {
            if (unit.state != UnitState.Unavailable) { continue; }

            unit.gameObject.SetActive(true);
            unit.state = UnitState.WaitingForDay;
            availableUnitCount++;

            // Places the entry at index availableUnitCount - 1, using that index's spawn point.
            MoveUnitToSpawnPoint(availableUnitCount - 1);

            unit_refs.Add(unit);

            savedUnitsToday.Add(unit);

            if (unit_refs.Count == amount) { return unit_refs; }
        }

        Debug.Log("Can't make more units available.");
        return unit_refs.Count != 0 ? unit_refs : null;
    }

    /// <summary>
    /// Activates one unit, then overrides the spawn position it was given with the requested
    /// position.
    /// </summary>
    public Unit AddAvailableUnit(Vector3 position)
    {
        List<Unit> availableUnits = AddAvailableUnit();

        if (availableUnits == null) { return null; }

        availableUnits[0].transform.position = position;

        return availableUnits[0];
    }

    public void RemoveAvailableUnit(int amount = 1)
    {
        if (availableUnitCount == 0 || amount <= 0) { return; }

        int removed_unit_count = 0;

        // Scanning from the last index keeps the front units available, mirroring
        // AddAvailableUnit, which fills from the front.
        for (int i = units.Count - 1; i >= 0; i--)
        {
            if (units[i].state == UnitState.Unavailable) { continue; }

            // Removes the unit from the ship list and raises UnitsInShipValueChanged. The unit is
            // hidden just after, because this call reactivates the object.
            MoveUnitOutsideOfShip(units[i]);

            units[i].gameObject.SetActive(false);
            units[i].state = UnitState.Unavailable;
            Singleton<GameActionManager>.Instance.DequeueAllGameActionsFromUnit(units[i]);
            availableUnitCount--;
            removed_unit_count++;

            if (removed_unit_count == amount) { return; }
        }

        Debug.Log("Can't make more units unavailable.");
    }

    #endregion

    #region FOOD / UNIT STATE CONTROL

    /// <summary>
    /// Waits the configured pause, feeds the units, waits again, then sets haveUnitsEaten.
    /// </summary>
    private IEnumerator<WaitForSeconds> ConsumeFood()
    {
        yield return new WaitForSeconds(Singleton<GameManager>.Instance.pauseDurationBeforeEatingFood);

        foodConsumedToday = 0;

        // Units outside the ship eat before units inside it. With 2 food, 2 units outside and 1
        // inside, the unit inside becomes Hungry.
        ConsumeFood(false);
        ConsumeFood(true);

        yield return new WaitForSeconds(Singleton<GameManager>.Instance.pauseDurationAfterEatingFood);

        haveUnitsEaten = true;
    }

    /// <summary>
    /// Each matching available unit costs one Food and becomes WaitingForDay; a unit left without
    /// food becomes Hungry. Ship membership is matched by comparing unitIndex with the loop index.
    /// </summary>
    private void ConsumeFood(bool unit_inside_ship)
    {
        for (int i = 0; i < availableUnitCount; i++)
        {
            if (unitsInShip.Exists(x => x.unitIndex == i) != unit_inside_ship) { continue; }

            if (Singleton<GameManager>.Instance.resourceInventory.GetResourceAmount(ResourceType.Food) > 0)
            {
                Singleton<GameManager>.Instance.RemoveResource(ResourceType.Food, 1);
                units[i].state = UnitState.WaitingForDay;
                foodConsumedToday++;
                continue;
            }

            units[i].state = UnitState.Hungry;
        }
    }

    public void MakeAllUnitsReady()
    {
        for (int i = 0; i < availableUnitCount; i++) { units[i].state = UnitState.WaitingForDay; }
    }

    public bool AreAllUnitsHungry()
    {
        int hungryUnitCount = 0;

        for (int i = 0; i < availableUnitCount; i++)
        {
            if (units[i].state == UnitState.Hungry) { hungryUnitCount++; }
        }

        // With zero available units this returns true, since both counts are 0.
        return availableUnitCount == hungryUnitCount;
    }

    #endregion

    private void GameManager_OnPhaseChanged(GamePhase phase)
    {
        switch (phase)
        {
            case GamePhase.Morning: HaveAtLeastOneUnitReady(); break;
            case GamePhase.Day:
                // Daily tallies are reset at the start of each Day; a unit that does not report
                // today counts as 0.
                _unitsDone.Clear();
                foreach (Unit unit in units) { _activityRatePerUnit[unit] = 0f; }
                savedUnitsToday.Clear();
                haveUnitsEaten = false;
                break;
            case GamePhase.EndOfDay:
                StartCoroutine(ConsumeFood());
                break;
        }
    }

    private void HaveAtLeastOneUnitReady()
    {
        // First throws InvalidOperationException when every unit is inside the ship.
        units.First(unit => !unit.isInsideShip).state = UnitState.WaitingForDay;
    }

    private void LevelManager_OnLevelStartedLoading(Level_ScriptableObject level_scriptable)
    {
        // Before a level loads, units in the ship are released and the available units are hidden.
        MoveAllUnitsOutsideOfShip();
        SetAvailableUnitsActive(false);
    }

    private void MoveUnitToSpawnPoint(int unit_index)
    {
        units[unit_index].transform.position = GetSpawnPoint(unit_index).transform.position;
    }

    public void SetAvailableUnitsActive(bool is_active)
    {
        for (int i = 0; i < availableUnitCount; i++)
        {
            units[i].gameObject.SetActive(is_active);
        }
    }

    #region MONOBEHAVIOUR_METHODS

    public override void Awake()
    {
        base.Awake();

        // Distinct skips repeated references to the same definition. Two different definitions
        // sharing a localization path would make Add throw.
        foreach (Unit_ScriptableObject unit_so in unitsSO.Distinct()) { _unitScriptableObjects.Add(unit_so.unitNameLocalizationPath, unit_so); }

        Singleton<GameManager>.Instance.PhaseChanged += GameManager_OnPhaseChanged;
    }

    private void Start()
    {
        Singleton<LevelManager>.Instance.LevelStartedLoading += LevelManager_OnLevelStartedLoading;
    }

    #endregion
}
