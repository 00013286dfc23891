/// <summary>
/// Resource asset that also links an InteractablePlantedSeed.
/// </summary>
public class Seed_Resource_ScriptableObject : Resource_ScriptableObject
{
    public InteractablePlantedSeed interactablePlantedSeed;
}
