using UnityEngine;

[CreateAssetMenu(fileName = "NewSeed", menuName = "Drone Explorers/Seed Resource")]
public class Seed_Resource_ScriptableObject : Resource_ScriptableObject
{
    public InteractablePlantedSeed interactablePlantedSeed;
}
