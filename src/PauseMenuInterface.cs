/*
 * Pause menu with resume, restart, settings, quit and a password-gated cheat panel; it hides
 * itself in Start and is shown again by being activated from elsewhere.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PauseMenuInterface : MonoBehaviour
{
    public Button restartButton;
    public Button settingsButton;
    public Button cheatButton;
    public GameObject settingsPanel;
    public TMP_InputField passwordInputField;
    public string password = "12345";
    
    public void OnResumeButtonClicked()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Stops the timer and clears queued game actions before the level restarts.
    /// </summary>
    public void OnRestartButtonClicked()
    {
        gameObject.SetActive(false);
        Singleton<GameManager>.Instance.StopTimer();
        Singleton<GameActionManager>.Instance.DequeueAllGameActions();
        Singleton<GameManager>.Instance.StartNextLevel(restart: true);
    }
    
    public void OnCheatButtonClicked()
    {
        // Opens the cheat panel only on an exact match, and clears the field afterwards.
        if (passwordInputField.text == password)
        {
            gameObject.SetActive(false);
            passwordInputField.text = string.Empty;
            Singleton<CheatManager>.Instance.OpenCloseCheatPanel();
        }
    }
    
    private void SettingsButton_OnClick()
    {
        settingsPanel.SetActive(true);
    }
    
    public void OnQuitButtonClicked()
    {
        Singleton<BootstrapManager>.Instance.ReloadGame();
    }

    public void OnPasswordInputFieldChanged()
    {
        cheatButton.interactable = passwordInputField.text == password;
    }

    private void Start()
    {
        // The field accepts no more characters than the password has.
        passwordInputField.characterLimit = password.Length;
        gameObject.SetActive(false);
        settingsButton.onClick.AddListener(SettingsButton_OnClick);
    }

    public void OnEnable()
    {
        // Restart is usable only during the Day phase outside onboarding levels, checked again
        // each time the menu is enabled.
        restartButton.interactable = Singleton<GameManager>.Instance.currentPhase == GamePhase.Day && !Singleton<LevelManager>.Instance.isCurrentLevelOnboarding;
    }
}
