/*
 * Drives an enemy that walks back and forth, turns at ledges and walls, sometimes climbs ladders,
 * eats grape pickups and attacks the player, animated through a Spine SkeletonAnimation. Each
 * unpaused frame, Update zeroes vertical speed on floor or ceiling contact, probes ahead, walks
 * with gravity through EnemyController2D.Move, counts down the ladder cooldown, and then either
 * decides whether to climb or continues climbing. SetState gates these steps: Climbing skips
 * probing and walking, Eating and Attacking skip walking, and finishing the eat or attack
 * animation returns to Walking.
 */
using UnityEngine;
using System;
using Spine.Unity;
using Spine;

//DESCRIPTION: This Script should be attached to all enemies. 
//PURPOSE: This class defines an Enemy

//REFERENCE: Enemy2D 
/*
 * This class contains all the of the information pertaining to the enemy character
 * 
 * See attributes below for specifics.
 * 
*/

public class Enemy2D : Character2D {  
	private struct RaycastOrigins
	{
		public Vector2 topLeft, topRight;
		public Vector2 bottomLeft, bottomRight;
	}

    /// <summary>
    /// Upward rise added to the end of the look-ahead lines: the full amount for the head line and
    /// half of it for the body line.
    /// </summary>
    public float horizontalCollisionBuffer = 0.02f;

    /// <summary>
    /// Layers that reverse the climb direction when found within one unit below the enemy.
    /// </summary>
    public LayerMask OffLadderMask;

    private BoxCollider2D myCollider;
    /// <summary>
    /// Half the collider's width, so the probes start at the leading edge.
    /// </summary>
    private float myWidth;
    /// <summary>
    /// Walk direction, ±1. facingDirection mirrors its sign, and vDirection is the climb direction,
    /// ±1.
    /// </summary>
    private float hDirection = 1f;
	private float vDirection = 1f;
    private float facingDirection = 1f;
    private EnemyController2D enemyController;

    /// <summary>
    /// Seconds left before the next ladder decision. It counts down only while ladderCooldownActive
    /// is set.
    /// </summary>
    public float ladderTimer;
    private bool ladderCooldownActive;
    private float LADDER_COOLDOWN = 3f;

    /// <summary>
    /// Only eaters react to grape pickups.
    /// </summary>
    public bool isEater = true;

    public AudioClip attackSFX;

    private bool isGrounded;
    private bool isBlocked;
    private bool offLadderDetected;

    /// <summary>
    /// Velocity in units per second. It is multiplied by Time.deltaTime before being passed to the
    /// controller.
    /// </summary>
    public Vector2 enemyVelocity;

    protected override void Start()
    {
        myCollider = GetComponent<BoxCollider2D>();
        skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
        enemyController = GetComponent<EnemyController2D>();

        // For example, jumpHeight 4 and timeToJumpApex 0.4 give -8 / 0.16 = -50.
        gravity = -(2f * jumpHeight) / Mathf.Pow(timeToJumpApex, 2f);

        myWidth = myCollider.bounds.extents.x;

        SetState(CharacterStates.Walking);

        // Lets the one-shot eat and attack animations return the enemy to Walking when they end.
        skeletonAnimation.state.Complete += AnimationCompletedEventHandler;
        
    }

    public override void TogglePause()
    {
        base.TogglePause();
    }

    public override void SetState(CharacterStates state)
    {
        // Setting the current state again is ignored, so a looping animation is not restarted.
        if (state == currentState) return;

        previousState = currentState;
        currentState = state;

        switch (state)
        {
            case CharacterStates.Walking:
                skeletonAnimation.state.SetAnimation(0, "move left/right", true);
                // No other case resets TimeScale, so 1.5 stays in effect for the animations that
                // follow.
                skeletonAnimation.state.TimeScale = 1.5f;
                break;
            case CharacterStates.Climbing:
                skeletonAnimation.state.SetAnimation(0, "move up/down", true);
                break;
            case CharacterStates.Eating:
                // Clears the inherited velocity.x; the walk itself stops because
                // HandleHorizontalMovement returns early in this state.
                velocity.x = 0;
                skeletonAnimation.state.SetAnimation(0, "eat", false);
                break;
            case CharacterStates.Attacking:
                velocity.x = 0;
                skeletonAnimation.state.SetAnimation(0, "attack", false);
                SoundManager.instance.PlaySFX(attackSFX);
                break;
        }
    }

    void AnimationCompletedEventHandler(TrackEntry entry)
    {
        string name = entry.animation.Name;

        switch (name)
        {
            case "eat":
            // Both animations are set without looping, so this fires once each time one finishes.
            case "attack":
                SetState(CharacterStates.Walking);
                break;
            default:
                break;
        }
    }
	
	protected override void Update() {
        if (isPaused) return;

        // Stops gravity from building up while standing or pressed against a ceiling.
        if (enemyController.collisions.above || enemyController.collisions.below)
        {
            enemyVelocity.y = 0;
        }

        LookAhead();
        HandleHorizontalMovement();
        LadderCooldown();
		CheckForClimb();
	}

    /// <summary>
    /// Traces three lines against the controller's collisionMask on the facing side. One runs from
    /// the head, 0.5 units forward. One runs from the leading edge, 0.25 units forward. One runs
    /// from the leading edge, one unit down. Losing the ground or meeting an obstacle turns the
    /// enemy around.
    /// </summary>
    private void LookAhead()
    {
        if (currentState == CharacterStates.Climbing) return;

        Vector2 yRayOrigin;

        Vector2 characterHead = transform.position + transform.up;
        bool isAboutToBeBlocked = false;
        
        if (facingDirection == 1)
        {
            yRayOrigin = transform.position + transform.right * myWidth;

            //top
            Debug.DrawLine(characterHead, characterHead + Vector2.right * 0.25f + Vector2.up* horizontalCollisionBuffer);

            //bottom
            Debug.DrawLine(yRayOrigin, yRayOrigin + Vector2.right * 0.25f + 0.5f* Vector2.up * horizontalCollisionBuffer);

            isAboutToBeBlocked = Physics2D.Linecast(characterHead, characterHead + Vector2.right * 0.5f + Vector2.up * horizontalCollisionBuffer, enemyController.collisionMask);
            isBlocked = Physics2D.Linecast(yRayOrigin, yRayOrigin + Vector2.right * 0.25f + 0.5f *Vector2.up * horizontalCollisionBuffer, enemyController.collisionMask);

        }
        else
        {
            yRayOrigin = transform.position + -transform.right * myWidth;

            Debug.DrawLine(characterHead, characterHead - Vector2.right * 0.25f + Vector2.up*horizontalCollisionBuffer);
            Debug.DrawLine(yRayOrigin, yRayOrigin - Vector2.right * 0.25f + 0.5f*Vector2.up * horizontalCollisionBuffer);

            isAboutToBeBlocked = Physics2D.Linecast(characterHead, characterHead - (Vector2.right * 0.5f) + Vector2.up*horizontalCollisionBuffer, enemyController.collisionMask);
            isBlocked = Physics2D.Linecast(yRayOrigin, yRayOrigin - Vector2.right * 0.25f + 0.5f*Vector2.up * horizontalCollisionBuffer, enemyController.collisionMask);
        }

        // No ground within one unit below the leading edge counts as a ledge.
        isGrounded = Physics2D.Linecast(yRayOrigin, yRayOrigin + Vector2.down, enemyController.collisionMask);


        Debug.DrawLine(yRayOrigin, yRayOrigin + Vector2.down);


        if (!isGrounded || isBlocked || isAboutToBeBlocked)
            ChangeDirection();
    }

    private void HandleHorizontalMovement()
    {
        if (currentState == CharacterStates.Climbing || currentState == CharacterStates.Eating || currentState == CharacterStates.Attacking)
            return;
        
        // Vector2.right.x is 1, so with moveSpeed 3 and hDirection -1 this is -3. At deltaTime
        // 0.02 the controller is asked to move -0.06.
        float walkVector = Vector2.right.x * moveSpeed * hDirection;

        enemyVelocity.x = Mathf.SmoothDamp(enemyVelocity.x, walkVector, ref velocityXSmoothing, accelerationTimeGrounded);
        enemyVelocity.x = walkVector;

        // Gravity accumulates until Update zeroes it on contact.
        enemyVelocity.y += gravity * Time.deltaTime;
        
        enemyController.Move(enemyVelocity * Time.deltaTime);
    }
   
    /// <summary>
    /// Sets a fixed vertical speed of climbSpeed in vDirection with no gravity and no horizontal
    /// motion, and moves through the controller's Climb.
    /// </summary>
    private void Climb()
    {
        if (currentState == CharacterStates.Eating) return;

        Vector2 originPoint = transform.position;
        // First touching the off-ladder mask below reverses the climb, so the enemy bounces at the
        // ladder's end.
        bool DetectOffLadder = Physics2D.Linecast(originPoint, originPoint + (Vector2.down), OffLadderMask);
        
        if (DetectOffLadder && !offLadderDetected)
            vDirection *= -1;
        offLadderDetected = DetectOffLadder;
        
		float VerticalWalkVector = Vector2.up.y * vDirection * climbSpeed;

        enemyVelocity.y = Mathf.SmoothDamp(enemyVelocity.y, VerticalWalkVector, ref velocityYSmoothing, accelerationTimeGrounded);
        enemyVelocity.y = VerticalWalkVector;

        enemyVelocity.x = 0;

		enemyController.Climb(enemyVelocity * Time.deltaTime);
        
    }

    /// <summary>
    /// Once the timer reaches zero it is refilled to the full cooldown and the cooldown ends. With
    /// the default timer of 0, the first frame just refills it.
    /// </summary>
    private void LadderCooldown()
    {
        if (ladderCooldownActive)
            ladderTimer -= Time.deltaTime;

        if (ladderTimer <= 0)
        {
            ladderTimer = LADDER_COOLDOWN;
            ladderCooldownActive = false;
        }
    }

    /// <summary>
    /// Starts the cooldown for a full LADDER_COOLDOWN, three seconds.
    /// </summary>
    public void ResetLadderCooldown()
    {
        ladderTimer = LADDER_COOLDOWN;
        ladderCooldownActive = true;
    }

    private void CheckForClimb()
    {

		if (currentState != CharacterStates.Climbing)
		{
			// The cooldown starts whether or not the coin flip chooses to climb, so one ladder
			// contact gives at most one climb decision every three seconds.
			if (enemyController.collisions.ladderDetected)
			{           
                if (!ladderCooldownActive)
                {                    
                    ResetLadderCooldown();
                    if (CoinFlip() == 1) //50% chance of wanting to climb the ladder 
                        WantsClimb();
                }
			}
		}
		else //if Climbing
		{
			 // Looks for a landing platform 0.1 to 0.15 units below the foot.
			 int ladderLandingcheck = (Physics2D.Linecast((Vector2)characterFoot.position + Vector2.down * 0.1f, (Vector2)characterFoot.position + Vector2.down * 0.15f, enemyController.ladderLandingMask) ? 1 : 0);
            Debug.DrawLine((Vector2)transform.position, (Vector2)transform.position + Vector2.down, Color.black);
            // In this method, climbing ends only when the enemy is moving down onto a landing.
            if (ladderLandingcheck != 0 && vDirection == -1)
			{
                enemyController.onLadder = false;
				SetState (CharacterStates.Walking);
            }
			else
			{
				Climb ();
			}

		}
	 }

    /// <summary>
    /// Within 0.25 of the top the enemy climbs down, and within 0.25 of the bottom it climbs up.
    /// Otherwise it picks randomly, with a CoinFlip of 0 mapped to -1. For example, a top at 4 and
    /// a foot at 3.9 give -1. The top is checked first.
    /// </summary>
    private int SetClimbDirection()
    {
        int direction = 1;
        float topOfCurrentLadder = enemyController.myLadder.transform.position.y + enemyController.myLadder.offset.y + enemyController.myLadder.transform.lossyScale.y * enemyController.myLadder.size.y / 2f;
        float bottomOfCurrentLadder = enemyController.myLadder.transform.position.y + enemyController.myLadder.offset.y - enemyController.myLadder.transform.lossyScale.y * enemyController.myLadder.size.y / 2f;
            
          
        if (Mathf.Abs(topOfCurrentLadder - characterFoot.position.y) < 0.25f)
        {
            return -direction;
        }

        if (Mathf.Abs(bottomOfCurrentLadder - characterFoot.position.y) < 0.25f)
        {
            return direction;
        }
        
        int dir = CoinFlip();
        if (dir != 1)
        {
            dir = -1;
        }


        return dir;
    }

    private void WantsClimb()
    {

        vDirection = SetClimbDirection();

        // If the climb is refused the enemy keeps walking, and it retries only after the cooldown.
        if (AllowClimb(vDirection))
        {
            SnapToLadder();
            enemyController.onLadder = true;
            SetState(CharacterStates.Climbing);

            
        }
    }

    /// <summary>
    /// Uses the same ladder-edge formula and rule as the player controller, with direction in place
    /// of input. At or above the top only -1 passes, and at or below the bottom only 1 passes.
    /// </summary>
    public bool AllowClimb(float direction)
    {
        //bail if you dont have a ladder
        if (!enemyController.myLadder)
        {
            Debug.Log("No Ladder set. Bailing.");
            return false;
        }

        bool topOfLadder = false;
        bool bottomOfLadder = false;

        float topOfCurrentLadder = enemyController.myLadder.transform.position.y + enemyController.myLadder.offset.y + enemyController.myLadder.transform.lossyScale.y * enemyController.myLadder.size.y / 2f;
        if (topOfCurrentLadder <= characterFoot.position.y)
        {
            topOfLadder = true;
        }

        float bottomOfCurrentLadder = enemyController.myLadder.transform.position.y + enemyController.myLadder.offset.y - enemyController.myLadder.transform.lossyScale.y * enemyController.myLadder.size.y / 2f;
        if (bottomOfCurrentLadder >= characterFoot.position.y)
        {
            bottomOfLadder = true;
        }

        if (!topOfLadder || direction == -1)
        {
            if (!bottomOfLadder || direction == 1)
            {
                enemyController.centerdOnLadder = false;
                return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// Returns 1 when Random.value is above 0.5 and 0 otherwise.
    /// </summary>
    private int CoinFlip() {

        return (UnityEngine.Random.value > .5f) ? 1 : 0;
    }

    /// <summary>
    /// Only the x moves, to the ladder transform's x; height and depth are kept.
    /// </summary>
    private void SnapToLadder()
    {
        if (enemyController.myLadder)
        {
            transform.position = new Vector3(enemyController.myLadder.transform.position.x, transform.position.y, transform.position.z);
        }
    }

    /// <summary>
    /// Reverses the walk and keeps the sprite flip and facingDirection in step, since LookAhead and
    /// the attack check read facingDirection.
    /// </summary>
    private void ChangeDirection()
    {
        hDirection *= -1;
        if (Mathf.Sign(hDirection) == 1)
        {
            skeletonAnimation.skeleton.FlipX = false;
        }
        else
        {
            skeletonAnimation.skeleton.FlipX = true;
        }
        facingDirection = Mathf.Sign(hDirection);
    }

    /// <summary>
    /// A flip of 1 keeps the current direction and 0 reverses it. The sprite flip and facing are
    /// then synced as in ChangeDirection.
    /// </summary>
    public void PickRandomDirection()
    {
        
        if (CoinFlip() == 1)
        {
            hDirection *= 1;
        }
        else
        {
            hDirection *= -1;
        }

        if (Mathf.Sign(hDirection) == 1)
        {
            skeletonAnimation.skeleton.FlipX = false;
        }
        else
        {
            skeletonAnimation.skeleton.FlipX = true;
        }
        facingDirection = Mathf.Sign(hDirection);
    }

    public override void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.CompareTag("Pickup"))
        {
            if (isEater)
            {
                PickUp pickup = collider.GetComponent<PickUp>();
                // Only grape pickups start eating, and only for enemies with isEater set.
                if (pickup.pickUpType == PickUpType.GRAPE)
                {
                    pickup.PlayAnimation();
                    SetState(CharacterStates.Eating);
                }
            }
        }
        else if (collider.CompareTag("Player"))
        {
            if (currentState != CharacterStates.Climbing && currentState != CharacterStates.ClimbingIdle)
            {
                // For example, a player at x 2 and the enemy at x 5 facing 1 give sign(-3) = -1,
                // so the enemy turns before attacking.
                if (Mathf.Sign(collider.transform.position.x - transform.position.x) != facingDirection)
                {
                    ChangeDirection();
                }
                
                SetState(CharacterStates.Attacking);
            }
        }
    }
}
