using UnityEngine;
using Spine.Unity;

public class PickUp : MonoBehaviour
{
	public PickUpType pickUpType;

	private SkeletonAnimation skeletonAnimation;

	void Start()
	{
		skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
	}

	// Disabling the collider takes the pickup out of play, so it is credited or eaten once.
	public void PlayAnimation()
	{
		GetComponent<Collider2D>().enabled = false;
		skeletonAnimation.state.SetAnimation(0, "collected", false);
	}
}
