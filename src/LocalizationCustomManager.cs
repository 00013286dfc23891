/*
 * Passes I2's language-change notice on to the game's own LanguageChanged event through one
 * singleton, which subscribes in Awake and unsubscribes in OnDestroy.
 */
using I2.Loc;

/// <summary>
/// Tells the game's texts when I2's current language changes.
/// </summary>
public class LocalizationCustomManager : Singleton<LocalizationCustomManager>
{
    public event CustomDelegates.VoidHandler LanguageChanged;

    private void LocalizationManager_OnLocalizeEvent() => LanguageChanged?.Invoke();

    public override void Awake()
    {
        base.Awake();
        LocalizationManager.OnLocalizeEvent += LocalizationManager_OnLocalizeEvent;
    }

    private void OnDestroy()
    {
        // The handler sits on a static event, so it stays registered after this object is
        // destroyed unless it is removed here.
        LocalizationManager.OnLocalizeEvent -= LocalizationManager_OnLocalizeEvent;
    }
}
