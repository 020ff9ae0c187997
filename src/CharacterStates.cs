// Idle comes first: it is every character's starting state, and neither the player's first frame
// (Falling) nor Enemy2D.Start (Walking) sets it, so their first animations start.
public enum CharacterStates
{
	Idle, Walking, Climbing, ClimbingIdle, Falling, Landing, Death, Eating, Attacking
}
