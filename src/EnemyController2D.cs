using UnityEngine;

/// <summary>
/// The controller for enemies: Move, the collision passes and the ladder detection are the
/// character's; Climb takes no input, since Enemy2D has already decided with AllowClimb.
/// </summary>
public class EnemyController2D : CharacterController2D
{
    public bool centerdOnLadder;

    public new void Climb(Vector3 velocity)
    {
        collisions.Reset();
        UpdateRaycastOrigins();

        if (velocity.y != 0)
        {
            VerticalCollisions(ref velocity);
        }

        if (!centerdOnLadder)
        {
            float ladderPositionOffset = transform.position.x - myLadder.transform.position.x;
            float step = Time.deltaTime * ladderAlignmentRate;
            centerdOnLadder = Mathf.Abs(ladderPositionOffset) < step;
            transform.Translate(centerdOnLadder ? -ladderPositionOffset : step * (ladderPositionOffset > 0 ? -1 : 1), 0, 0);
        }

        transform.Translate(0, velocity.y, 0);
    }
}
