/*
 * Trigger box that asks the scene's CameraCue singleton to use this zone's zoomLevel while the
 * player is inside, and to return to the play zoom level when the player leaves.
 */
using UnityEngine;

[RequireComponent (typeof(BoxCollider2D))]
public class CameraCueZone : MonoBehaviour {

	public float zoomLevel;
	private CameraCue cameraCue;

	private void Start()
	{
		cameraCue = CameraCue.instance;

		if (!cameraCue)
		{
			Debug.LogError("No Camera Cue instance in the scene. Zone will not work without it");

		}
	}

	private void OnTriggerEnter2D(Collider2D otherCollider)
	{
		if(otherCollider.CompareTag("Player"))
		{
			cameraCue.SetHelperZoomLevel(zoomLevel);
		}	
	}

	private void OnTriggerExit2D(Collider2D otherCollider)
	{
		if (otherCollider.CompareTag("Player"))
		{
			cameraCue.SetPlayZoomLevel();
		}	
	}

	private void OnDrawGizmosSelected()
	{
		var size = GetComponent<BoxCollider2D>().size;
		var offset = GetComponent<BoxCollider2D>().offset;

		Gizmos.color = Color.green;

		// Editor-only preview of the trigger area; the offset is added in world units and the size
		// is not scaled or rotated by the transform.
		Gizmos.DrawCube(transform.position + (Vector3)offset, size);
		
	}
}
