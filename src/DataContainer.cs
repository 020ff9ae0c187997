using UnityEngine;

public class DataContainer : MonoBehaviour
{
	public static DataContainer instance;

	public AudioClip berthaFlight;
	public AudioClip berthaAttack;
	public float invincibilityTimer = 3;

	void Awake()
	{
		instance = this;
	}
}
