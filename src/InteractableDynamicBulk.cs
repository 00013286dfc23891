/*
 * Interactable that belongs to a group listed in gameAction.interactables. Queuing or dequeuing a
 * unit on one member applies to every member's queue set, and the decal also lights up whenever
 * any member is selected. Clicking or starting an interaction reorders the shared list so this
 * member comes first and a member on a neighbouring tile second, with Selected fired in between.
 */
using System.Collections.Generic;
using System.Linq;

public class InteractableDynamicBulk : InteractableDynamic
{
    public delegate void SelectedHandler(InteractableDynamicBulk interactableDynamicBulk);

    public GameAction gameAction;

    public event SelectedHandler Selected;

    protected override bool CanSelectionDecalProjectorBeActive()
    {
        InteractableDynamic currentSelectedInteractable =
            Singleton<BoardControllerManager>.Instance.currentSelectedInteractable;

        // True when the currently selected interactable is any member of this group.
        bool isCurrentSelectedInteractableInList =
            currentSelectedInteractable && gameAction.interactables.Contains(currentSelectedInteractable);

        return base.CanSelectionDecalProjectorBeActive() || isCurrentSelectedInteractableInList;
    }

    protected override void OnUnitQueuingAdded(Unit unit, Resource_ScriptableObject incomingResource)
    {
        base.OnUnitQueuingAdded(unit, incomingResource);

        // Members missing from their own group list do not spread queue changes.
        if (!gameAction.interactables.Contains(this))
            return;

        foreach (InteractableDynamic interactable in gameAction.interactables)
        {
            // Writes the sets directly, so other members' queue hooks do not run; a later
            // ToggleQueuedByUnit on any member finds the unit present and takes the removal path.
            interactable.unitsQueueing.Add(unit);
        }
    }

    protected override void OnUnitQueuingRemoved(Unit unit)
    {
        base.OnUnitQueuingRemoved(unit);

        if (!gameAction.interactables.Contains(this))
            return;
        
        foreach (InteractableDynamic interactable in gameAction.interactables)
        {
            interactable.unitsQueueing.Remove(unit);
        }
    }

    public override void Clicked()
    {
        ReorderInteractables();
    }

    public override void StartInteracting(Unit unit)
    {
        // Reorders before the base call so the list already starts with this member when the state
        // changes.
        ReorderInteractables();
        
        base.StartInteracting(unit);
    }

    private void ReorderInteractables()
    {
        var interactables = gameAction.interactables;

        // Swaps instead of shifting, e.g. moving C to index 0 in [A, B, C] gives [C, B, A];
        // returns false when the item is absent or already in place.
        bool TryMoveListItem(InteractableDynamic item, int targetIndex)
        {
            int currentIndex = interactables.IndexOf(item);
            if (currentIndex == -1 || currentIndex == targetIndex)
                return false;

            InteractableDynamic targetItem = interactables[targetIndex];
            interactables[targetIndex] = item;
            interactables[currentIndex] = targetItem;
            return true;
        }
        
        // the current interactable will be the closest interactable 
        TryMoveListItem(this, 0);
        
        // Selected fires after the first swap and before the neighbour step.
        Selected?.Invoke(this);
        
        // the 2nd interactable will be the closest interactable of the 1st interactable
        if(interactables.Count < 3)
            return;
        
        // Contains<InteractableBase> compares at the base type because tile interactables are
        // typed InteractableBase; the first matching neighbour of gameAction.interactable's tile
        // wins.
        Tile tileThatIsInInteractablesList =
            Singleton<LevelManager>.Instance.GetTileNeighbours(gameAction.interactable.tile)
                .FirstOrDefault(neighboursTile => interactables.Contains<InteractableBase>(neighboursTile.interactable));
        if (tileThatIsInInteractablesList != null)
            TryMoveListItem(tileThatIsInInteractablesList.interactable as InteractableDynamic, 1);
    }
}
