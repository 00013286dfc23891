using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Ending panel, kept inactive until the last zone is done; its button returns to the menu.
/// </summary>
public class EndingInterface : MonoBehaviour
{
    public Button menuButton;

    public void Display()
    {
        Singleton<InGameUIManager>.Instance.state = InGameUIState.Ending;
        gameObject.SetActive(true);
    }

    private void MenuButton_OnClick()
    {
        Singleton<BootstrapManager>.Instance.ReloadGame();
    }

    private void Awake()
    {
        menuButton.onClick.AddListener(MenuButton_OnClick);
    }
}
