/*
 * Restricts the recap screen's next-day and next-level buttons while onboarding instructions run.
 * It subscribes to the onboarding manager only after loading finishes, and only when onboarding is
 * enabled. A ForceNextZone instruction disables the next-day button and makes a next-level click
 * complete the instruction. ForceNextDay does the reverse. Ending an instruction makes both
 * buttons clickable again.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OnBoardingRecapInterface : MonoBehaviour
{
    public UnityEngine.UI.Button nextDayButton;
    public UnityEngine.UI.Button nextLevelButton;

    private void OnBoardingManager_OnStartInstruction(OnBoardingManager.Instruction instruction)
    {
        switch (instruction.type)
        {
            case OnBoardingManager.BaseInstruction.ForceNextZone:
                nextDayButton.interactable = false;
                nextLevelButton.onClick.AddListener(CompleteInstruction);
                break;
            case OnBoardingManager.BaseInstruction.ForceNextDay:
                nextLevelButton.interactable = false;
                nextDayButton.onClick.AddListener(CompleteInstruction);
                break;
        }
    }

    private void OnBoardingManager_OnEndInstruction()
    {
        nextDayButton.interactable = true;
        nextLevelButton.interactable = true;
    }
    private void CompleteInstruction()
    {
        // Both listeners are removed, whichever one was added, so a later click on either button
        // does not advance the onboarding a second time.
        nextLevelButton.onClick.RemoveListener(CompleteInstruction);
        nextDayButton.onClick.RemoveListener(CompleteInstruction);
        OnBoardingManager.Instance.NextInstruction();
    }

    private void BootstrapManager_OnLoadFinalized(Level_ScriptableObject _, bool __)
    {
        if(!BootstrapManager.Instance.useOnBoarding)
            return;
        
        // These handlers are attached only after loading finishes with onboarding on. When
        // onboarding is off, the buttons are never restricted by this component.
        OnBoardingManager.Instance.StartInstruction += OnBoardingManager_OnStartInstruction;
        OnBoardingManager.Instance.EndInstruction += OnBoardingManager_OnEndInstruction;
    }
    private void Awake()
    {
        BootstrapManager.Instance.LoadFinalized += BootstrapManager_OnLoadFinalized;
    }
}
