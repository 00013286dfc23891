/*
 * A pooled line with two points that can switch between dotted and dashed materials. Each switch
 * assigns a new copy of the chosen material.
 */
using UnityEngine;

public class PoolableLineRenderer : PoolableObject
{
    public Material dottedMaterial;
    public Material dashedMaterial;

    public LineRenderer lineRenderer { get; private set; }

    /// <summary>
    /// Starts as true to match the dotted material that Awake assigns.
    /// </summary>
    bool _isDotted = true;

    public void SetDottedMaterial(bool is_dotted)
    {
        // Returns early when the style has not changed, so no new material instance is created.
        if (is_dotted == _isDotted) return;

        lineRenderer.material = new Material(is_dotted ? dottedMaterial : dashedMaterial);
        _isDotted = is_dotted;
    }

    private void Awake()
    {
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.positionCount = 2;
        lineRenderer.material = new Material(dottedMaterial);
    }
}
