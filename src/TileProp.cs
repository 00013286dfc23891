using UnityEngine;

/// <summary>
/// A tile decoration prefab; its weight sets how often it is picked among its variations.
/// </summary>
public class TileProp : MonoBehaviour
{
    public float probabilityWeight = 1f;
}
