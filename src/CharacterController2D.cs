/*
 * Moves a box-collider character by a per-frame displacement, clipping it against obstacles with
 * rays cast from the collider's edges before translating the transform. Move is the walking path:
 * it saves last frame's ground contact, clears the flags, refreshes ray origins, runs the
 * horizontal pass and then the vertical pass (each shortens the displacement on a hit), marks a
 * landing and translates. Climb replaces Move on a ladder: it is gated by AllowClimb, runs the
 * same passes, eases the character onto the ladder's x, moves vertically, and at either ladder end
 * uses LadderCheck to switch to another ladder or leave. Start must run first.
 */
using UnityEngine;

//DESCRIPTION: This Script Script should be attached to the player
//PURPOSE: This clas overrides most default collision detection. 

//REFERENCE: Controller 2D Overview
/*
 * This class contains all the of the information pertaining to the setting up of the collision detection overrides
 * and the ultimate tweaking of the raycasting parameters. 
 * 
 * The script communicates with all the other scripts that rely on collision and player direction to function. 
 * 
*/

public class CharacterController2D : RaycastController
{

    /// <summary>
    /// Per-frame contact flags, filled by the collision passes and exposed through the public
    /// collisions field.
    /// </summary>
    public struct CharacterCollisions
    {
        public bool above, below;
        public bool left, right;
        public bool ladderDetected;

        public bool ladderThresholdDetected;
        public bool wasGroundedLastFrame;
        public bool isGroundedThisFrame;

        /// <summary>
        /// Leaves ladderThresholdDetected and wasGroundedLastFrame alone: the first is rewritten by
        /// whichever collision pass runs, and the second is copied in Move before Reset. If both
        /// velocity components are zero, no pass runs and ladderThresholdDetected keeps its
        /// previous value.
        /// </summary>
        public void Reset()
        {
            above = below = false;
            left = right = false;
            
            ladderDetected = false;
            // Cleared every frame and set only in Move on the frame of landing, so it is true for
            // exactly one frame.
            isGroundedThisFrame = false;
        }

    }
    public CharacterCollisions collisions;

    public bool wasGroundedLastFrame;
    public bool isGroundedThisFrame;

    /// <summary>
    /// True once the character's x has been eased onto the ladder's x. AllowClimb clears it
    /// whenever it grants a climb, so alignment starts again.
    /// </summary>
    private bool centerdOnLadder;
    /// <summary>
    /// This class only ever sets this to false. The centering and vertical movement in Climb run
    /// only while it is true.
    /// </summary>
    public bool onLadder;

    private Character2D character;
    private InputManager2D inputManager;

    
    public bool startedClimb;

    /// <summary>
    /// Horizontal alignment speed toward the ladder's x, in world units per second (multiplied by
    /// Time.deltaTime in Climb).
    /// </summary>
    public float ladderAlignmentRate = 0.5f;

    /// <summary>
    /// Caches the sibling components and the ray spacing that Move, Climb and the collision passes
    /// read, so it must run before any of them.
    /// </summary>
    public override void Start()
    {
        character = GetComponent<Character2D>();
        inputManager = GetComponent<InputManager2D>();
        myCollider = GetComponent<BoxCollider2D>();

        CalculateRaySpacing();
    }

    public void Move(Vector3 velocity) {
        // Must be copied before Reset, because Reset clears below.
        collisions.wasGroundedLastFrame = collisions.below;
        collisions.Reset();
        UpdateRaycastOrigins();

        // The horizontal pass runs first so the vertical rays, offset by velocity.x, test the
        // position after the clipped horizontal move.
        if (velocity.x != 0)
        {
            HorizontalCollisions (ref velocity);
        }

        if (velocity.y != 0)
        {
            VerticalCollisions (ref velocity);
        }

        //if the player was not grounded last frame, but is now (just landed)
        if (!collisions.wasGroundedLastFrame && collisions.below) {
            collisions.isGroundedThisFrame = true;
        }

        // velocity is the local copy that the passes have shortened, so the box moves only as far
        // as the nearest hit allows.
        transform.Translate (velocity);
    }

    /// <summary>
    /// Works out the ladder's world top and bottom edges as centre y plus offset.y, plus or minus
    /// half the scaled height. For example, y 2, offset 0, scale 1 and size 4 give a top of 4 and a
    /// bottom of 0. A foot at or above the top counts as at the top, and a foot at or below the
    /// bottom counts as at the bottom.
    /// </summary>
    public bool AllowClimb() {

        //bail if you dont have a ladder
        if (!myLadder) return false;
        
        bool topOfLadder = false;
        bool bottomOfLadder = false;
         
        float topOfCurrentLadder = myLadder.transform.position.y + myLadder.offset.y + myLadder.transform.lossyScale.y * myLadder.size.y / 2f;
        if (topOfCurrentLadder <= character.characterFoot.position.y)
        {
            topOfLadder = true;
        }

        float bottomOfCurrentLadder = myLadder.transform.position.y + myLadder.offset.y - myLadder.transform.lossyScale.y * myLadder.size.y / 2f;
        if (bottomOfCurrentLadder >= character.characterFoot.position.y)
        {
            bottomOfLadder = true;
        }

        // Needs vertical input. At the top only down is accepted, at the bottom only up is
        // accepted, and between the ends either one is accepted.
        if (inputManager.inputYAxisDown || inputManager.inputYAxisUp) {
            if (!topOfLadder || inputManager.inputYAxisDown) {
                if (!bottomOfLadder || inputManager.inputYAxisUp) {
                    // Forces Climb to re-centre on the ladder that has just been granted.
                    centerdOnLadder = false;
                    return true;
                }
            }
        }
        
        return false;
    }

    public void Climb(Vector3 velocity) {

        //this function should be called first and foremost.
        //it checks for the obvious stuff like no ladder being attached, the player is at the top or the bottom of the ladder, etc...
        if (!AllowClimb()) {
            // AllowClimb also fails when no vertical input is held, so releasing the input drops
            // the character off the ladder.
            onLadder = false;
            return;
        }

        // Runs the same passes as Move, without the ground bookkeeping. They refresh the flags and
        // clip velocity, and the vertical pass ignores landing platforms while onLadder is set.
        collisions.Reset();
        UpdateRaycastOrigins();

        if (velocity.x != 0)
        {
            HorizontalCollisions (ref velocity);
        }

        if (velocity.y != 0)
        {
            VerticalCollisions (ref velocity);
        }

        if (onLadder)
        {
            if (!centerdOnLadder)
            {
                // For example, with a rate of 0.5 and deltaTime 0.02 the step is 0.01. An offset
                // of 0.3 moves the character 0.01 toward the ladder, and an offset of 0.005 snaps
                // it the rest of the way and marks it as centred.
                float ladderPositionOffset = transform.position.x - myLadder.transform.position.x;

                if (Mathf.Abs(ladderPositionOffset) < Time.deltaTime * ladderAlignmentRate)
                {
                    transform.Translate(-ladderPositionOffset, 0, 0);
                    centerdOnLadder = true;
                }
                else
                {
                    transform.Translate(Time.deltaTime * ladderAlignmentRate * (ladderPositionOffset > 0 ? -1 : 1), 0, 0);
                }
            }
            
            if (inputManager.inputYAxisUp)
            {
                    // Uses velocity.y after vertical clipping, so a ceiling hit limits the climb.
                    transform.Translate(0, velocity.y, 0);
                

                float topOfCurrentLadder = myLadder.transform.position.y + myLadder.offset.y + myLadder.transform.lossyScale.y * myLadder.size.y / 2f;
                // The foot has reached or passed the top. LadderCheck looks for a different ladder
                // in the direction of travel: with none found the character leaves and all ladder
                // references are cleared. With one found and no horizontal input held, it becomes
                // the current ladder.
                if (topOfCurrentLadder <= character.characterFoot.position.y)
                {
                    if (!LadderCheck(ref velocity))
                    {
                        onLadder = false;
                        nextLadder = null;
                        myLadder = null;
                        centerdOnLadder = false;
                    }
                    else if (nextLadder && !inputManager.inputXAxisRight && !inputManager.inputXAxisLeft)
                    {
                        myLadder = nextLadder;
                    }
                    else
                    {
                        // A ladder was found but horizontal input is held: the climb stops, and
                        // myLadder and nextLadder are kept.
                        onLadder = false;
                    }
                }
            }
            else if (inputManager.inputYAxisDown)
            {
                transform.Translate(0, velocity.y, 0);

                float bottomOfCurrentLadder = myLadder.transform.position.y + myLadder.offset.y - myLadder.transform.lossyScale.y * myLadder.size.y / 2f;
                // Mirrors the top case for the bottom edge while moving down.
                if (bottomOfCurrentLadder >= character.characterFoot.position.y)
                {
                    if (!LadderCheck(ref velocity))
                    {
                        onLadder = false;
                        myLadder = null;
                        nextLadder = null;
                    }
                    else if (nextLadder && !inputManager.inputXAxisRight && !inputManager.inputXAxisLeft)
                    {
                        myLadder = nextLadder;
                    }
                    else
                    {
                        onLadder = false;
                    }
                }

            }
        }

        velocity.y = 0;
        velocity.x = 0;
    }

    /// <summary>
    /// Casts horizontalRayCount rays in the direction of travel, stacked upward from the leading
    /// bottom corner by horizontalRaySpacing. It shortens velocity.x to the nearest hit and sets
    /// left or right.
    /// </summary>
    protected void HorizontalCollisions(ref Vector3 velocity) 
    {
        float directionX = Mathf.Sign (velocity.x);
        // The ray spans the move distance plus kSkinWidth. For example, velocity.x 0.3 and
        // kSkinWidth 0.015 give 0.315.
        float rayLength = Mathf.Abs (velocity.x) + kSkinWidth;

        //using this to tell when it's time to jump off the ladder
        float LadderThresholdRayLength = Mathf.Abs (velocity.y) + kSkinWidth * ladderThresholdDistance;

        Vector2 ladderThresholdRayStart = raycastOrigins.bottomLeft;
        // Starts at the middle vertical ray: verticalRayCount 5 gives index 5/2 = 2 under integer
        // division. It is shifted by the unclipped velocity.x and casts downward against
        // ladderLandingMask.
        ladderThresholdRayStart += Vector2.right * (verticalRaySpacing * (verticalRayCount / 2) + velocity.x);

        RaycastHit2D ladderThresholdDetection = Physics2D.Raycast (ladderThresholdRayStart, Vector2.down, LadderThresholdRayLength, ladderLandingMask);
        Debug.DrawRay (ladderThresholdRayStart, Vector2.down * LadderThresholdRayLength, Color.green);

        for (int i = 0; i < horizontalRayCount; i++) {
            Vector2 rayOrigin = (directionX == -1) ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight;
            rayOrigin += Vector2.up * (horizontalRaySpacing * i);
            RaycastHit2D hit = Physics2D.Raycast (rayOrigin, Vector2.right * directionX, rayLength, collisionMask);

            Debug.DrawRay (rayOrigin, Vector2.right * directionX * rayLength, Color.red);

            //if raycast hits something
            if (hit)
            {
                // A hit at 0.1 with kSkinWidth 0.015 leaves a move of 0.085 in the travel
                // direction.
                velocity.x = (hit.distance - kSkinWidth) * directionX;
                // Shortening the ray means later rays only register hits that are no farther away,
                // so the nearest obstacle wins.
                rayLength = hit.distance;
           
                collisions.left = (directionX == -1);
                collisions.right = (directionX == 1);
            }
        }

        if (ladderThresholdDetection)
        {
            collisions.ladderThresholdDetected = true;
        }
        else
        {
            collisions.ladderThresholdDetected = false;
        }
    }
    
    /// <summary>
    /// Casts from the character's foot along the sign of velocity.y, over its length plus
    /// kSkinWidth, against ladderMask. It succeeds only if it finds a ladder other than myLadder,
    /// and it stores that ladder in nextLadder. The explicit cast requires ladder colliders to be
    /// BoxCollider2D.
    /// </summary>
    protected bool LadderCheck(ref Vector3 velocity)
    {
        float rayLength = Mathf.Abs(velocity.y) + kSkinWidth;
      
        RaycastHit2D hit = Physics2D.Raycast(character.characterFoot.position, new Vector2(0, velocity.y), rayLength, ladderMask.value);
        if (hit.collider && hit.collider != myLadder) {
            nextLadder = (BoxCollider2D)hit.collider;
            return true;
        }

        return false;
    }
  
    /// <summary>
    /// Casts verticalRayCount rays from the bottom edge when moving down, or from the top edge
    /// otherwise. It clips velocity.y to the nearest floor or ceiling, and it separately detects
    /// ladders in the path.
    /// </summary>
    protected void VerticalCollisions(ref Vector3 velocity)
    {
        float directionY = Mathf.Sign (velocity.y);
        float rayLength = Mathf.Abs (velocity.y) + kSkinWidth;
        float ladderRayLength = Mathf.Abs(velocity.y) + kSkinWidth;
        float LadderThresholdRayLength = Mathf.Abs (velocity.y) + kSkinWidth * ladderThresholdDistance;

        Vector2 ladderThresholdRayStart = raycastOrigins.bottomLeft;
        ladderThresholdRayStart += Vector2.right * (verticalRaySpacing * (verticalRayCount / 2) + velocity.x);

        RaycastHit2D ladderThresholdDetection = Physics2D.Raycast (ladderThresholdRayStart, Vector2.down, LadderThresholdRayLength, ladderLandingMask);
        Debug.DrawRay (ladderThresholdRayStart, Vector2.down * LadderThresholdRayLength, Color.green);

        for (int i = 0; i < verticalRayCount; i++) {
            Vector2 rayOrigin = (directionY == -1) ? raycastOrigins.bottomLeft : raycastOrigins.topLeft;
            // Shifted by velocity.x, which the horizontal pass has already clipped, so the rays
            // test where the box will be.
            rayOrigin += Vector2.right * (verticalRaySpacing * i + velocity.x);

            Vector2 ladderGrabRayOrigin = (directionY == -1) ? raycastOrigins.bottomLeft : raycastOrigins.topLeft; 
            ladderGrabRayOrigin += Vector2.right * (verticalRaySpacing * i + velocity.x);

          
            LayerMask collisionMaskTemp = collisionMask;
            if (onLadder)
            {
                // While climbing, landing platforms are removed from the mask so the character can
                // pass through them.
                collisionMaskTemp = collisionMaskTemp & ~ladderLandingMask;
            }
         
            RaycastHit2D hit = Physics2D.Raycast (rayOrigin, Vector2.up * directionY, rayLength, collisionMaskTemp);
           
            // Uses its own length, so a ladder hit never shortens the obstacle rays and an
            // obstacle hit never shortens the ladder ray.
            RaycastHit2D ladderDetection = Physics2D.Raycast(rayOrigin, Vector2.up * directionY, ladderRayLength, ladderMask);

          
            Debug.DrawRay (rayOrigin, Vector2.up * directionY * rayLength, Color.red);
            Debug.DrawRay(ladderGrabRayOrigin, Vector2.up * directionY * rayLength, Color.cyan);

            //collisions with floors 
            if (hit) 
            {
                velocity.y = (hit.distance - kSkinWidth) * directionY;

                rayLength = hit.distance;
                

                // Set on each hit, so a downward hit marks ground and an upward hit marks a
                // ceiling.
                collisions.below = (directionY == -1);
                collisions.above = (directionY == 1);
            }
            


            if (ladderDetection)
            {
                
                // Later rays only register ladders that are no farther away. When not already
                // climbing, myLadder therefore ends as the nearest ladder found.
                ladderRayLength = ladderDetection.distance;
                collisions.ladderDetected = true;
                if (!onLadder)
                {
                    myLadder = (BoxCollider2D)ladderDetection.collider;
                }
            }
            
        }

        if (ladderThresholdDetection)
        {
            collisions.ladderThresholdDetected = true;
        }
        else
        {
            collisions.ladderThresholdDetected = false;
        
        }
    }

}
