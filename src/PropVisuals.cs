using UnityEngine;

/// <summary>
/// Material variants of a prop; TileVisuals picks one by index.
/// </summary>
public class PropVisuals : MonoBehaviour
{
    public Renderer[] renderers;
    public Material[] materials;

    /// <summary>
    /// -1 keeps the original materials.
    /// </summary>
    public void ApplyMaterials(int index)
    {
        if (index < 0) return;

        foreach (Renderer prop_renderer in renderers)
            prop_renderer.material = materials[index];
    }
}
