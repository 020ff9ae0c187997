using UnityEngine;

public class CameraFollow : MonoBehaviour {

	public Transform player;
	public bool isTracking;

	void Update()
	{
		if (isTracking)
		{
			// The camera keeps its own z so it stays in front of the 2D scene.
			transform.position = new Vector3(player.position.x, player.position.y, transform.position.z);
		}
	}
}
