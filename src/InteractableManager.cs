/*
 * Keeps a registry of live dynamic interactables and records which interactable kinds have been
 * discovered, both overall and today. It also groups adjacent bulk interactables so that they
 * share one GameAction. On each LevelLoaded, ComputeBulks scans the tile grid and joins
 * neighbouring InteractableDynamicBulk pieces that share the same interactableSO into sets, and
 * every piece of a set is given a GameAction built from that set. A change to the Morning phase
 * clears today's discoveries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public class InteractableManager : Singleton<InteractableManager>
{
    public delegate void InteractableHandler(InteractableDynamic interactable);
    public delegate void Interactable_ScriptableObjectHandler(Interactable_ScriptableObject interactable_scriptable_object);
    
    public HashSet<Interactable_ScriptableObject> discoveredInteractables { get; } =
        new HashSet<Interactable_ScriptableObject>();

    public HashSet<Interactable_ScriptableObject> discoveredInteractablesToday { get; } =
        new HashSet<Interactable_ScriptableObject>();

    public List<CraftPlantRecipe_ScriptableObject> discoveredCraftPlantRecipes { get; } = 
        new List<CraftPlantRecipe_ScriptableObject>();
    
    public InteractableHandler InteractableInteracted;

    public event Interactable_ScriptableObjectHandler InteractableDiscovered;

    private List<InteractableDynamic> allInteractables = new List<InteractableDynamic>();
    public void RegisterInteractable(InteractableDynamic interactable) {
	    allInteractables.Add(interactable);
    }
    
    public void UnregisterInteractable(InteractableDynamic interactable) {
	    allInteractables.Remove(interactable);
    }

    /// <summary>
    /// Gift-attribute and resource-requiring interactables are skipped. The method returns true at
    /// the first remaining one that CanBeQueued, and false for an empty registry. The result is
    /// logged on each call.
    /// </summary>
    public bool IsAtLeastOneInteractableUsable()
    {
	    foreach (InteractableDynamic interactable in allInteractables)
	    {
		    if (interactable is InteractableGiveAttribute ||
		        interactable is InteractableRequiringResource) continue;
		    
		    if (interactable.CanBeQueued())
		    {
			    Debug.Log(true);
			    return true;
		    }
	    }
	    
	    Debug.Log(false);
	    return false;
    }

    public void DiscoverInteractable(Interactable_ScriptableObject interactable_scriptable_object)
    {
	    // HashSet.Add returns false for a duplicate, so the today set and the event are touched
	    // only on the first discovery ever. A kind found on an earlier day does not reappear in
	    // today's set.
	    if (discoveredInteractables.Add(interactable_scriptable_object))
	    {
		    discoveredInteractablesToday.Add(interactable_scriptable_object);
		    InteractableDiscovered?.Invoke(interactable_scriptable_object);
	    }
    }
    
    /// <summary>
    /// Maps each bulk piece to the set of its group. The merge logic below points every registered
    /// member of a group at the same HashSet instance, so Values yields that set once per member.
    /// </summary>
    private Dictionary<InteractableDynamicBulk, HashSet<InteractableDynamicBulk>> ComputeBulks()
    {
	    Dictionary<InteractableDynamicBulk, HashSet<InteractableDynamicBulk>> all_bulks = new Dictionary<InteractableDynamicBulk, HashSet<InteractableDynamicBulk>>();
	    Tile[,] tiles = Singleton<LevelManager>.Instance.tiles;
	    
	    int max_x = tiles.GetUpperBound(0);
	    int max_y = tiles.GetUpperBound(1);
	    for (int x = tiles.GetLowerBound(0); x <= max_x; ++x) {
		    for (int y = tiles.GetLowerBound(1); y <= max_y; ++y) {
			    Tile tile = tiles[x, y];
			    // Bounds come from GetLowerBound and GetUpperBound, so the loops cover the whole
			    // grid whatever its base index. Empty or missing tiles are skipped.
			    if (tile == null || tile.interactable == null) continue;

			    if (tile.interactable is InteractableDynamicBulk interactable_dynamic_bulk) {
				    // If another bulk set contains this bulk
				    HashSet<InteractableDynamicBulk> bulk;
				    // For each piece this is a linear search over all sets, so the cost grows with
				    // the number of bulk pieces.
				    if (!all_bulks.Any(kvp => kvp.Value.Contains(interactable_dynamic_bulk)))
				    {
					    // Create a new bulk set for this bulk
					    bulk = new HashSet<InteractableDynamicBulk>();
					    bulk.Add(interactable_dynamic_bulk);
				    }
				    else
				    {
					    // This bulk already has a set
					    bulk = all_bulks.First(kvp => kvp.Value.Contains(interactable_dynamic_bulk)).Value;
				    }
				   
				    
				    // Only neighbours with the same interactableSO join the group, so touching
				    // bulks of different kinds stay separate.
				    foreach (Tile neighbour in Singleton<LevelManager>.Instance.GetTileNeighbours(tile))
				    {
					    if (neighbour.interactable is InteractableDynamicBulk neighbour_dynamic_bulk 
					        && neighbour_dynamic_bulk.interactableSO == interactable_dynamic_bulk.interactableSO)
					    {
						    // The other bulk has already a bulk set, merge both bulk sets
						    HashSet<InteractableDynamicBulk> neighbour_set = all_bulks.Values.FirstOrDefault(set => set.Contains(neighbour_dynamic_bulk));
						    // If the neighbour already belongs to a set, its members are pulled
						    // into bulk and any of them already keyed in all_bulks are repointed
						    // to bulk. Earlier keys therefore follow the merge.
						    if (neighbour_set != null && neighbour_set.Count > 0)
						    {
							    // Replace the all_bulks set by the set of the actual bulk for neighbours that are already registered
							    foreach (InteractableDynamicBulk neighbour_bulk in neighbour_set)
							    {
								    bulk.Add(neighbour_bulk);
								    if (all_bulks.ContainsKey(neighbour_bulk))
								    {
									    all_bulks[neighbour_bulk] = bulk;
								    }
							    }
						    }
						    
						    // A neighbour that has not been scanned yet is not a key. It enters
						    // the set now, and when its own tile comes up it finds this set
						    // through the Any check.
						    bulk.Add(neighbour_dynamic_bulk);
					    }
				    }
				    all_bulks.Add(interactable_dynamic_bulk, bulk);
			    }
		    }
	    }
	    
	    return all_bulks;
    }

    private void LevelManager_OnLevelLoaded(Level_ScriptableObject level_scriptable)
    {
	    foreach (HashSet<InteractableDynamicBulk> bulk in ComputeBulks().Values)
	    {
		    // Because the same set can come up once per member, a group may get a new GameAction
		    // several times. The loop below gives all members the last one built.
		    GameAction gameAction = new GameAction(bulk.Cast<InteractableDynamic>().ToList());
		    foreach (InteractableDynamicBulk interactableDynamicBulk in bulk)
		    {
			    interactableDynamicBulk.gameAction = gameAction;
		    }
	    }
    }
    
    private void Start()
    {
	    Singleton<LevelManager>.Instance.LevelLoaded += LevelManager_OnLevelLoaded;
	    Singleton<GameManager>.Instance.PhaseChanged += GameManager_OnPhaseChanged;
    }

	private void GameManager_OnPhaseChanged(GamePhase phase)
	{
		switch (phase)
		{
			case GamePhase.Morning:
				// Only Morning clears the set, so discoveries pile up from one morning until the
				// next.
				discoveredInteractablesToday.Clear();
				break;
		}
	}
}
