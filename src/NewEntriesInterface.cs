/*
 * Runs the new entries phase. When GameManager enters it, this shows a raycast-blocking overlay,
 * then presents one entry card for each crew member saved today, then one for each interactable
 * discovered today, and finally ends the phase. Cards appear one at a time: each is created,
 * filled and awaited until its Closed event fires.
 */
using System.Collections;
using UnityEngine;

public class NewEntriesInterface : MonoBehaviour
{
    [Header("References")]
    public NewCrewEntryInterface newCrewEntryInterfacePrefab;
    public NewInteractableEntryInterface newInteractableEntryInterfacePrefab;
    public Transform entryParent;
    public AudioAssetPlayer audioAssetPlayer;
    [Space]
    public CanvasGroup raycastBlockerCanvasGroup;
    public float raycastBlockerFadeDuration = .5f;

    private IEnumerator ShowEntries()
    {
        // Raycasts are blocked at once, while the alpha is still fading in.
        DoTweenHelpers.AlphaTo(raycastBlockerCanvasGroup, 1f, raycastBlockerFadeDuration);
        raycastBlockerCanvasGroup.blocksRaycasts = true;


        foreach (Unit unit in Singleton<CrewManager>.Instance.savedUnitsToday)
        {
            NewCrewEntryInterface entry_interface = Instantiate(newCrewEntryInterfacePrefab, entryParent);
            entry_interface.Initialize(Singleton<CrewManager>.Instance.GetSOLinkedToUnit(unit));
            audioAssetPlayer.PlayAudioClip();
            
            // Each card gets its own flag, captured by its Closed handler; the loop checks it once
            // per frame.
            var go_next = false;
            entry_interface.Closed += delegate { go_next = true; };
            while (go_next == false)
            {
                yield return null;
            }
        }
        
        foreach (Interactable_ScriptableObject interactable in Singleton<InteractableManager>.Instance.discoveredInteractablesToday)
        {
            NewInteractableEntryInterface entry_interface = Instantiate(newInteractableEntryInterfacePrefab, entryParent);
            entry_interface.Initialize(interactable);
            audioAssetPlayer.PlayAudioClip();
            
            var go_next = false;
            entry_interface.Closed += delegate { go_next = true; };
            while (go_next == false)
            {
                yield return null;
            }
        }
        
        // If both lists are empty the coroutine never yields, so the phase ends inside the same
        // PhaseChanged call that started it.
        DoTweenHelpers.AlphaTo(raycastBlockerCanvasGroup, 0f, raycastBlockerFadeDuration);
        raycastBlockerCanvasGroup.blocksRaycasts = false;
        Singleton<GameManager>.Instance.EndNewEntriesPhase();
    }

    private void GameManager_OnPhaseChanged(GamePhase phase)
    {
        if (phase == GamePhase.NewEntries)
        {
            StartCoroutine(ShowEntries());
        }
    }

    void Start()
    {
        Singleton<GameManager>.Instance.PhaseChanged += GameManager_OnPhaseChanged;
        raycastBlockerCanvasGroup.alpha = 0f;
        raycastBlockerCanvasGroup.blocksRaycasts = false;
    }
}
