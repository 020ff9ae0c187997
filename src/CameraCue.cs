using UnityEngine;

public class CameraCue : MonoBehaviour {

	public static CameraCue instance;

	public float playZoomLevel = 5;
	private Camera myCamera;

	void Awake()
	{
		instance = this;
		myCamera = GetComponent<Camera>();
	}

	public void SetHelperZoomLevel(float zoomLevel)
	{
		myCamera.orthographicSize = zoomLevel;
	}

	public void SetPlayZoomLevel()
	{
		myCamera.orthographicSize = playZoomLevel;
	}
}
