/*
 * Drives a Spine-animated flying boss that chases a player Transform while active and otherwise
 * flies back to a fixed reset point. Update chooses the movement each frame from isActive, player
 * and the current state. SetState swaps Spine animations only when the state actually changes.
 * Reset and Attack change the state from outside without touching animations. A Spine "wingflap"
 * event and player trigger contacts play sounds through the shared SoundManager and DataContainer
 * instances.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class Bertha : MonoBehaviour
{
    public enum BossStates
    {
        Flying, Idle, Attacking, Reset
    }

    public float flightSpeed = 2f;
    public bool isActive;
    public Vector3 resetLocation = new Vector3(0, 5, 0);
    public Transform player;
    public AudioClip flyingSound;

    private SkeletonAnimation skeletonAnimation;
    /// <summary>
    /// Starts as Flying, the enum's default value, so the SetState(Idle) call in Start gets past
    /// the equality guard and sets the idle loop.
    /// </summary>
    private BossStates currentState;

    void Start()
    {
        skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
        SetState(BossStates.Idle);
        skeletonAnimation.state.Event += HandleEvent;
    }

    void SetState(BossStates state)
    {
        // Update calls SetState(Flying) every frame, so this guard is what stops "mid-air" from
        // being queued on track 0 once per frame.
        if (currentState == state) return;

        currentState = state;

        switch (state)
        {
            case BossStates.Flying:
                if (player)
                {
                    skeletonAnimation.state.AddAnimation(0, "mid-air", true, 0);
                }
                break;
            case BossStates.Idle:
                skeletonAnimation.state.SetAnimation(0, "idle-1", true);
                break;
            case BossStates.Attacking:
                break;
            case BossStates.Reset:
                break;
        }
    }


    void SetDirection(Vector3 direction)
    {
        // Mathf.Sign returns 1 for zero, so a target straight above or below leaves the boss
        // facing right.
        if (Mathf.Sign(direction.x) == 1)
        {
            skeletonAnimation.skeleton.FlipX = false;
        }
        else
        {
            skeletonAnimation.skeleton.FlipX = true;
        }
    }

    private void Update()
    {
        if (GameManager.instance.isPaused || GameManager.instance.gameOver)
        {
            return;
        }

        // Attacking is not excluded here, so an active boss with a player goes back to Flying on
        // the next frame.
        if (isActive && player && currentState != BossStates.Reset )
        {
            SetState(BossStates.Flying);

            var direction = player.transform.position - transform.position;
            SetDirection(direction);
            var distanceToTravel = flightSpeed * Time.deltaTime;
            transform.position = Vector3.MoveTowards(transform.position, player.transform.position, distanceToTravel);

        }
        else if (currentState == BossStates.Reset)
        {

            var direction = resetLocation - transform.position;
            SetDirection(direction);
            // The return trip runs at 1.25 times flightSpeed; with the default 2 that is 2.5 units
            // per second.
            var distanceToTravel = flightSpeed * Time.deltaTime * 1.25f;
            transform.position = Vector3.MoveTowards(transform.position, resetLocation, distanceToTravel);
        }
    }

    public void Reset()
    {
        // Assigned directly rather than through SetState, so the current animation keeps playing.
        currentState = BossStates.Reset;
        Debug.Log("Betha Reset");

    }

    public void Attack()
    {
        currentState = BossStates.Attacking;
        Debug.Log("Betha Attack");
    }

    private void HandleEvent(TrackEntry entry, Spine.Event e)
    {
        if (GameManager.instance.isPaused || GameManager.instance.gameOver)
        {
            return;
        }

        if (e.Data.Name == "wingflap")
        {
            SoundManager.instance.PlaySFX(DataContainer.instance.berthaFlight);
        }

    }

    private void OnTriggerEnter2D(Collider2D otherCollider)
    {
        if (otherCollider.CompareTag("Player"))
        {
            // Contact in the Reset state registers but plays no attack sound while the boss is
            // returning.
            if (currentState != BossStates.Reset)
            {
                SoundManager.instance.PlaySFX(DataContainer.instance.berthaAttack);
            }
        }
    }
}
