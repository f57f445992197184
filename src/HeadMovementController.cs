/*
 * Each frame, sizes an orthographic camera so its view is exactly as wide as the target renderer's
 * bounds, then slides the camera vertically across the target's height according to a 0–1 scroll
 * value. Update runs RecalculateBounds before SetHeadPosition because the vertical travel range
 * uses the visible world size measured during the recalculation. Other scripts drive the position
 * through SetScroll, which clamps the value.
 */
using UnityEngine;
using System.Diagnostics;
using System;
using Debug = UnityEngine.Debug;

using Stopwatch = System.Diagnostics.Stopwatch;


[RequireComponent(typeof(Camera))]
public class HeadMovementController : MonoBehaviour
{
    private Camera theCamera;

    public Vector2 originalSize;
    public Renderer target;
    [Range(0f, 1f)]
    public float scroll = 0f;

    private Vector2 cameraOrthoWorldSize;

    private void Start()
	{
        theCamera = GetComponent<Camera>();
	}

	private void Update()
	{
		RecalculateBounds();
		SetHeadPosition(scroll);
	}

	private void RecalculateBounds()
	{
        if (target)
        {
            originalSize = target.bounds.size;
        }
        // Visible world width per unit of orthographic size is fixed for a given aspect, so
        // dividing the target width by it gives the size at which the view spans exactly that
        // width. cameraOrthoWorldSize is measured with the size in place before this assignment.
        theCamera.orthographicSize = ConformOrthogonally(theCamera, originalSize, out cameraOrthoWorldSize);
	}

	private void SetHeadPosition(float percent)
	{
		var targetPosition = Vector3.forward * -10;
        if (target)
        {
            targetPosition += target.transform.position;
        }

		var y = Mathf.Clamp01(percent);
		// rangeHeight is how far the view can travel while it stays inside the target's height.
		// For example, a target 10 tall and a view 4 tall give 6, so scroll 0 puts the camera 3
		// below the target centre and scroll 1 puts it 3 above.
		var rangeHeight = originalSize.y - cameraOrthoWorldSize.y;
		transform.position = new Vector3(0f, (rangeHeight * y) - rangeHeight / 2f, - 10f) + targetPosition;
	}

    public static float ConformOrthogonally(Camera camera, Vector2 originalSize, out Vector2 cameraOrthoWorldSize)
    {
        // Converting the screen corners (0,0) and (width,height) to world space gives the
        // currently visible width and height.
        var minimum = camera.ScreenToWorldPoint(Vector3.zero);
        var maximum = camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));
        cameraOrthoWorldSize = maximum - minimum;
        var ratio = cameraOrthoWorldSize.x / camera.orthographicSize;
        return originalSize.x / ratio;
    }

    public void SetScroll(float amount)
    {
        scroll = Mathf.Clamp01(amount);
    }
}
