/// <summary>
/// Three audio mixer group categories: music, gameplay and UI.
/// </summary>
public enum AudioMixerGroupType
{
    Music,
    Gameplay,
    UI
}
