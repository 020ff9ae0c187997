/*
 * Flies the camera along a BezierSpline for duration seconds, then hands control to CameraFollow
 * tracking and the CameraCue play zoom level. Without a spline it goes straight to tracking. It
 * needs CameraFollow, CameraCue and Camera on the same GameObject.
 */
using UnityEngine;

public class SplineMovement : MonoBehaviour {

	public BezierSpline spline;
	private CameraFollow cameraFollow;
	private CameraCue cameraCue;
	public float duration;
	private float timer = 0.0f;
	private float progress = 0.0f;
	public float OrthoSize = 6;
	private bool enableMovement = true;

	void Awake()
	{
		cameraFollow = GetComponent<CameraFollow>();
	}

	void Start()
	{
		cameraCue = GetComponent<CameraCue>();
		if (!spline)
		{
			Debug.LogError("No spline found. Falling back to camera tracker.");
			cameraFollow.isTracking = true;
			enableMovement = false;
			cameraCue.SetPlayZoomLevel();
		}
		else
		{
			gameObject.GetComponent<Camera>().orthographicSize = OrthoSize;
		}
	}

	void Update()
	{
		if (enableMovement == true)
		{
			// progress is elapsed time divided by duration; with duration 5 it reaches 0.5 after
			// 2.5 s and 1 when the timer below ends the movement.
			progress += Time.deltaTime / duration;
			timer += Time.deltaTime;
			var point = spline.GetPoint(progress);
			transform.position = new Vector3(point.x, point.y, -10.0f);
			if (timer >= duration)
			{
				enableMovement = false;
				cameraFollow.isTracking = true;
				cameraCue.SetPlayZoomLevel();	
				Debug.Log("FollowCam Enabled.");
			}
		}
	}
}
