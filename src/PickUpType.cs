public enum PickUpType
{
	GRAPE
}
