/*
 * Player character controller that turns input, gravity and ladder contact into movement through
 * CharacterController2D, and picks Spine animations through a state machine. Start derives gravity
 * and jump velocity from the desired jump height and time to apex. Update then runs in a fixed
 * order each frame: clear vertical velocity on contact, tick invincibility, face the sprite, check
 * for climbing, resolve landing, start a jump, then take one movement branch. SetState starts most
 * animations along with side effects such as the landing sound or death effects, and Death is
 * final. Trigger contacts credit pickups and kill the character on enemy contact unless it is
 * invincible.
 */
using System;
using UnityEngine;
using Spine.Unity;
using Spine;
using ControlFreak2;

 [RequireComponent(typeof(CharacterController2D))]
 public class Character2D : MonoBehaviour
 {
	public float jumpHeight = 4;
	public float timeToJumpApex = .4f;
	public float moveSpeed;
	public float climbSpeed = 3;
	/// <summary>
	/// SetState guards against this value, and once it is Death no later change is accepted.
	/// </summary>
	public CharacterStates currentState;
	public Transform characterHead;
	public Transform characterFoot;
	public Vector2 startingPosition;
	public AudioClip jumpSFX;
	public AudioClip landingSFX;
	public AudioClip walkSFX;
	public GameObject deathVFX;

	
	[HideInInspector]
	public Vector2 directionalInput;
	
	protected CharacterController2D controller;
	protected InputManager2D inputManager2D;
	protected SkeletonAnimation skeletonAnimation;
	protected CharacterStates previousState;
	protected Rigidbody2D myRigidbody2D;
	/// <summary>
	/// Overwritten in Start from jumpHeight and timeToJumpApex.
	/// </summary>
	protected float gravity = -20;
    protected float accelerationTimeAirborn = .2f;
	protected float accelerationTimeGrounded = .1f;
    protected Vector3 velocity;
    protected float velocityXSmoothing;
	protected float velocityYSmoothing;
	protected bool isPaused;

	//Jump Variable
	private bool startJump = false;
	/// <summary>
	/// Overwritten in Start from the derived gravity.
	/// </summary>
	private float jumpVelocity = 8;

	public bool airControl;

	//Invincibility
	private float invincibilityTimer;
	public bool isInvincible;
	[SerializeField]
	private GameObject invincibilityVFX;

	protected virtual void Start()

	{
		//Cache References
		controller = GetComponent<CharacterController2D>();
		skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
		inputManager2D = GetComponent<InputManager2D>();
		myRigidbody2D = GetComponent<Rigidbody2D>();

		 //Set Player Properties
		gravity = -(2 * jumpHeight) / Mathf.Pow(timeToJumpApex, 2);
		jumpVelocity = Mathf.Abs(gravity * timeToJumpApex);
		startingPosition = transform.position;

		// Cached countdown length; InvicibilityTimer restores it from the same source after each
		// invincible period ends.
		invincibilityTimer = DataContainer.instance.invincibilityTimer;

		//Register Spine Events
		skeletonAnimation.state.Event += HandleEvent;
		
    }

	

	//Spine Event Handler
	private void HandleEvent(TrackEntry entry, Spine.Event e)
	{
		if (GameManager.instance.isPaused || GameManager.instance.gameOver)
		{
			return;
		}

		if (e.Data.Name == "walk" && gameObject.CompareTag("Player"))
		{
			SoundManager.instance.PlaySFXRandomized(walkSFX);
		}
	}

	public virtual void SetState(CharacterStates state)
	{

		// Death is terminal: no later request, including another Death, changes the state or
		// replays the death effects.
		if (currentState == CharacterStates.Death)
		{
			return;
		}

		if (state == currentState)
		{
			return;
		}

		previousState = currentState;
		currentState = state;

		switch (state)
		{
			case CharacterStates.Walking:
				// While a jump is in progress, airborne movement goes through the Walking branch
				// of Update, so this check keeps the "jump" animation from being replaced.
				if (startJump == false)
				{
					//Dont set this animation on the jump animation to prevent overrided track time.
					skeletonAnimation.state.SetAnimation(0, "move right/left", true);
				}
				break;
			case CharacterStates.Climbing:
				skeletonAnimation.state.SetAnimation(0, "grab ladder", false);
				skeletonAnimation.state.AddAnimation(0, "move up/down", true, 0);
				break;
			case CharacterStates.ClimbingIdle:
				skeletonAnimation.state.ClearTrack(0);

				break;
			case CharacterStates.Falling:
				skeletonAnimation.state.SetAnimation(0, "mid-air", true);
				break;
			case CharacterStates.Landing:
				// Landing plays once on track 1 and is followed by an empty animation, so it
				// layers over track 0 and then clears without stopping the base animation.
				skeletonAnimation.state.AddAnimation(1, "land", false, 0);
				skeletonAnimation.state.AddEmptyAnimation(1, 0, 0);

				SoundManager.instance.PlaySFX(landingSFX);
				break;
			case CharacterStates.Idle:
				skeletonAnimation.state.SetAnimation(0, "idle", false);
				// The head turn starts 4–7 s after the first idle and the pose 6–10 s after that,
				// both at random, and then "idle" loops.
				skeletonAnimation.state.AddAnimation(0, "idle-headturn", false, UnityEngine.Random.Range(4f, 7f));
				skeletonAnimation.state.AddAnimation(0, "idle-jacko pose", false, UnityEngine.Random.Range(6f, 10f));
				skeletonAnimation.state.AddAnimation(0, "idle", true, 0);
				
				//Fix instances where the player would fall slightly when Idle - Character Drift
				velocity.x = 0;
				velocity.y = 0;
				break;
			case CharacterStates.Death:
				Instantiate(deathVFX, transform.position, Quaternion.identity);
				var mask = controller.collisionMask;
				// x & ~x is always zero, so both masks become empty and the dying character no
				// longer collides with ground or ladders while "fall" loops.
				mask &= ~controller.collisionMask;
				controller.collisionMask = mask;
				controller.ladderMask = mask;
				controller.onLadder = false;
				skeletonAnimation.state.SetAnimation(0, "fall", true);
				break;

		}
	}

	public virtual void TogglePause()
	{
		// Only this class's Update stops; trigger handling and the Spine event handler do not read
		// this flag.
		if (isPaused)
		{
			isPaused = false;
		}
		else
		{
			isPaused = true;
		}
	}

	//If allowed, sets directional input. Prevents input while jumping without air control.
	public void SetInput(Vector2 input)
	{
		// During a jump without air control the input from before takeoff is kept, so the
		// horizontal direction carries through the jump.
		if (startJump == true && airControl == false)
		{
			return;
		}

		directionalInput = input;
	}
	
	//Allign sprites to face Spine direction
	private void SetSpriteDirection()
	{

		// With neither direction held, the facing is left as it was.
		if (inputManager2D.inputXAxisRight)
		{
			skeletonAnimation.skeleton.FlipX = false;
		}
		else if (inputManager2D.inputXAxisLeft)
		{
			skeletonAnimation.skeleton.FlipX = true;
		}
	
	}
	//Change player into climb mode relative to controller position.
	private void DetectAttemptClimb()
	{
		if (controller.collisions.ladderDetected)
		{
			if (inputManager2D.inputYAxisDown || inputManager2D.inputYAxisUp)
			{
				//Don't allow Climb While Dead.
				if (currentState != CharacterStates.Death)
				{
					// A ladder must be detected, vertical input held and the character alive, and
					// AllowClimb then has the final say.
					if (controller.AllowClimb())
					{
						controller.onLadder = true;
						SetState(CharacterStates.Climbing);
					}
				}
			}
		}

	}
	
	 protected virtual void Update()
    {
		if (isPaused)
		{
			return;
		}
		
		
		//Set Jump to stop at Gravity, start the decent.
        if (controller.collisions.above || controller.collisions.below)
        {
			velocity.y = 0; 
        }

		InvicibilityTimer();
		SetSpriteDirection();
		DetectAttemptClimb();
		
		// Evaluates as (startJump && grounded) || onLadder, so the jump flag clears on touching
		// ground and while on a ladder, but Landing is set only in the ground case.
		if (startJump == true && controller.collisions.below || controller.onLadder)
		{
			startJump = false;

			if (controller.onLadder == false)
			{
				SetState(CharacterStates.Landing);
			}
		}
		//Detect Player arrival on level
		if (currentState == CharacterStates.Falling && controller.collisions.below)
		{
			SetState(CharacterStates.Landing);
		}
        // Jump
        if (ControlFreak2.CF2Input.GetButtonDown("Jump") && startJump == false)
        {
			velocity.y = jumpVelocity;
			myRigidbody2D.isKinematic = false;
			startJump = true;			
			skeletonAnimation.state.SetAnimation(0, "jump", false);
			SoundManager.instance.PlaySFX(jumpSFX);
        }
		//Mid-Air
		if (!controller.onLadder && controller.collisions.below == false && startJump == false)
		{
			SetState(CharacterStates.Falling);
			velocity.x = 0;
			velocity.y += gravity * Time.deltaTime;
			controller.Move(velocity * Time.deltaTime);
		}
		//Idle
		else if (!controller.onLadder && startJump == false && inputManager2D.inputXAxisLeft == false
		&& inputManager2D.inputXAxisRight == false)
		{
			velocity.y += gravity * Time.deltaTime;
			controller.Move(velocity * Time.deltaTime);
			SetState(CharacterStates.Idle);
		}
		//Walking
		else if (!controller.onLadder)
		{

			SetState(CharacterStates.Walking);
			float targetVelocityX = directionalInput.x * moveSpeed;
			velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing,
			controller.collisions.below ? accelerationTimeGrounded : accelerationTimeAirborn);
			velocity.y += gravity * Time.deltaTime;
			controller.Move(velocity * Time.deltaTime);
		}
		else
		{
			if (controller.onLadder == true && startJump == false)
			{
				//Allow Player to leave ladder
				if (inputManager2D.inputXAxisLeft || inputManager2D.inputXAxisRight)
				{
					// The character steps off a ladder only at a ladder threshold; elsewhere
					// horizontal input keeps it on the ladder.
					if (controller.collisions.ladderThresholdDetected)
					{
						controller.onLadder = false;
					
						float targetVelocityX = directionalInput.x * moveSpeed;
						velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing,
						controller.collisions.below ? accelerationTimeGrounded : accelerationTimeAirborn);
						velocity.y += gravity * Time.deltaTime;
						controller.Move(velocity * Time.deltaTime);

						return;
						
					}
				}
				//Climb
				if (inputManager2D.inputYAxisDown || inputManager2D.inputYAxisUp)
				{
					SetState(CharacterStates.Climbing);
					float targetVelocityY = directionalInput.y * climbSpeed;
					// Climb speed is eased with the grounded acceleration time, and horizontal
					// velocity is zeroed so the climb stays on the ladder axis.
					velocity.y = Mathf.SmoothDamp(velocity.y, targetVelocityY, ref velocityYSmoothing, (accelerationTimeGrounded));
					velocity.x = 0;
					controller.Climb(velocity * Time.deltaTime);
			
					return;
				}
			}

			if (controller.onLadder == true && startJump == true)
			{
				//Jump of Ladder
					SetState(CharacterStates.Falling);
					controller.onLadder = false;

					float targetVelocityX = directionalInput.x * moveSpeed;
					// A 0.01 s smoothing time makes the horizontal push off the ladder almost
					// immediate.
					velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing, 0.01f);
					velocity.y += gravity * Time.deltaTime;

					controller.Move(velocity * Time.deltaTime);
				
			}
			else if (controller.onLadder == true && startJump == false)
			{
				if (inputManager2D.inputYAxisDown || inputManager2D.inputYAxisUp)
				{
					
				}
				else
				{
					// With no vertical input on the ladder, track 0 is cleared, which stops the
					// climb animation while the character holds still.
					SetState(CharacterStates.ClimbingIdle);
				}
			}
		}
	}

	private void InvicibilityTimer()
	{
		if (isInvincible)
		{
			invincibilityVFX.SetActive(true);
			// The timer counts down by frame time only while invincible, and the effect object
			// stays visible for the whole period.
			invincibilityTimer -= Time.deltaTime;
			if (invincibilityTimer <= 0)
			{
				isInvincible = false;
				invincibilityTimer = DataContainer.instance.invincibilityTimer;
				invincibilityVFX.SetActive(false);
			}
		}
	}

	//Handle Collisions with Enemies and Pickups
	public virtual void OnTriggerEnter2D(Collider2D collider)
	{
		//Handle Pickups
		if (collider.CompareTag("Pickup"))
		{
			PickUp pickup = collider.GetComponent<PickUp>();
			GameManager.instance.CreditPickUp(pickup);
			
		}

		//Handle Enemy Collision
		if (collider.CompareTag("Enemy") && gameObject.tag != "Enemy" && !isInvincible)
		{
			SetState(CharacterStates.Death);
		}

    }
	

}
