using UnityEngine;

public class PauseMenuButton : MonoBehaviour
{
    /// <summary>
    /// Opens the pause menu by activating the interface held by InGameUIManager.
    /// </summary>
    public void OnPauseButtonClicked()
    {
        Singleton<InGameUIManager>.Instance.pauseMenuInterface.gameObject.SetActive(true);
    }
}
