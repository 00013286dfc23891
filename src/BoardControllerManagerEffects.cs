/*
 * Plays a selection sound whenever the BoardControllerManager reports that a unit or an
 * interactable was selected.
 */
using UnityEngine;

public class BoardControllerManagerEffects : MonoBehaviour
{
    [Header("Sounds")]
    public AudioAssetPlayer unitSelectedAudio;
    public AudioAssetPlayer interactableSelectedAudio;
    
    private void Start()
    {
        Singleton<BoardControllerManager>.Instance.UnitSelected += BoardControllerManager_OnUnitSelected;
        Singleton<BoardControllerManager>.Instance.InteractableSelected += BoardControllerManager_OnInteractableSelected;
    }
    
    /// <summary>
    /// The selected unit is ignored, so every unit selection plays the same clip.
    /// </summary>
    private void BoardControllerManager_OnUnitSelected(Unit unit)
    {
        unitSelectedAudio.PlayAudioClip();
    }

    private void BoardControllerManager_OnInteractableSelected(InteractableBase interactable)
    {
        interactableSelectedAudio.PlayAudioClip();
    }
}
