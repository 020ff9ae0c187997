using UnityEngine;

public class SoundManager : MonoBehaviour
{
	public static SoundManager instance;

	private AudioSource audioSource;

	void Awake()
	{
		instance = this;
		audioSource = GetComponent<AudioSource>();
	}

	public void PlaySFX(AudioClip clip)
	{
		audioSource.pitch = 1;
		audioSource.PlayOneShot(clip);
	}

	// A slightly varied pitch keeps repeated sounds such as footsteps from sounding the same.
	public void PlaySFXRandomized(AudioClip clip)
	{
		audioSource.pitch = Random.Range(0.9f, 1.1f);
		audioSource.PlayOneShot(clip);
	}
}
