/*
 * Rescales this object each frame between the scaleMinMax values by camera zoom, keeping any
 * negative x flip: 0% zoom gives y, 100% gives x.
 */
using UnityEngine;

public class WorldSpaceScaler : MonoBehaviour
{
    public Vector2 scaleMinMax = new Vector2(0.5f, 1f);
    
    private Transform _canvasTransform;

    private void Start()
    {
        _canvasTransform = transform;
    }

    private void Update()
    {
        _canvasTransform.localScale = (_canvasTransform.localScale.x < 0 ? new Vector3(-1,1,1) : Vector3.one) * Mathf.Lerp(scaleMinMax.x,scaleMinMax.y,(1-CameraManager.Instance.GetZoomPercentage()));
    }
}
