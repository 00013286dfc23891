using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dialogue box showing DialogueManager's current line; its button advances to the next line.
/// </summary>
public class DialogueInterface : MonoBehaviour
{
    public GameObject panel;
    public TMP_Text speakerText;
    public TMP_Text lineText;
    public Button nextButton;

    private void DialogueManager_OnDialogueDataUpdated(DialogueLineData dialogue_line_data)
    {
        // A null line ends the dialogue.
        panel.SetActive(dialogue_line_data != null);
        if (dialogue_line_data == null) return;

        speakerText.text = dialogue_line_data.speaker;
        lineText.text = dialogue_line_data.text;
    }

    private void Start()
    {
        Singleton<DialogueManager>.Instance.DialogueDataUpdated += DialogueManager_OnDialogueDataUpdated;
        nextButton.onClick.AddListener(Singleton<DialogueManager>.Instance.NextDialogue);
        panel.SetActive(false);
    }
}
