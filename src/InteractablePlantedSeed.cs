using UnityEngine;

/// <summary>
/// A seed planted in fertile ground. It grows one cycle each morning and can be harvested once
/// ripe.
/// </summary>
public class InteractablePlantedSeed : InteractableDynamic
{
    public GameObject ghostVisuals;
    public GameObject plantVisuals;
    [Tooltip("Growth cycles (mornings) until the plant is ripe.")]
    public int cyclesToGrow = 1;

    /// <summary>
    /// False while the planting is only planned.
    /// </summary>
    public bool canInteract = true;

    public int currentCycle { get; set; }

    public bool isRipe => currentCycle >= cyclesToGrow;

    public void SetVisualsToNotGhost()
    {
        ghostVisuals.SetActive(false);
        plantVisuals.SetActive(true);
    }

    public override bool CanInteract()
    {
        return canInteract && isRipe && base.CanInteract();
    }

    public override bool CanBeQueued()
    {
        return canInteract && isRipe && base.CanBeQueued();
    }

    protected override void GameManager_OnPhaseChanged(GamePhase phase)
    {
        base.GameManager_OnPhaseChanged(phase);

        if (phase == GamePhase.Morning && canInteract)
            currentCycle++;
    }
}
