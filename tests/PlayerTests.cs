/*
 * Exercises the player character in whole scenes. The tests cover walking and facing, wall stops,
 * idle variations, jumps and ledge falls. They also cover climbing, hanging, jumping off and
 * chaining ladders, the climb check, trimmed moves, death, timed invincibility, pickups, footsteps
 * and pause. Input comes from Play's axis values and CF2Input presses. Results are read from
 * state, position, foot height, skeleton tracks and printed lines.
 */
using System.Collections.Generic;
using System.Linq;
using ControlFreak2;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class PlayerTests : Scene
{
    [Fact]
    public void Walks_stops_at_walls_faces_its_way_and_idles()
    {
        // The wall spans x 3 to 4, and the player's side is 0.4 from its centre, so it stops near
        // x 2.6.
        Level.Box("Wall", 3, 0, 1, 3, Level.Ground);
        var player = PlayerOnFloor();
        var skeleton = player.GetComponent<SkeletonAnimation>().skeleton;
        Assert.Equal(CharacterStates.Idle, player.currentState);

        Play(60, x: 1);
        Assert.Equal(CharacterStates.Walking, player.currentState);
        Assert.Equal("move right/left", Track(player));
        Assert.InRange(player.transform.position.x, 2.55f, 2.6f);
        Assert.False(skeleton.FlipX);

        Play(10, x: -1);
        Assert.True(skeleton.FlipX);
        Assert.True(player.transform.position.x < 2.5f);

        var seen = new HashSet<string>();
        // Eighteen seconds without input collect every track-0 animation, so the idle variations
        // can be checked.
        for (int i = 0; i < 60 * 18; i++) { Play(1); seen.Add(Track(player)); }
        Assert.Equal(CharacterStates.Idle, player.currentState);
        Assert.Superset(new HashSet<string> { "idle", "idle-headturn", "idle-jacko pose" }, seen);
        Assert.Equal(0f, Feet(player), 3);
    }

    [Fact]
    public void Jumps_in_an_arc_falls_straight_off_ledges_and_lands()
    {
        // The player starts one unit from the floor's edge at x 10, and the lower floor beyond it
        // has its top at -3.
        var player = PlayerOnFloor(9);
        Level.Box("Low floor", 10, -4, 5, 1, Level.Ground);
        var controller = player.GetComponent<CharacterController2D>();
        float top = 0;
        bool landed = false;
        // The press takes effect on the next frame, which starts the jump animation and prints its
        // sound at pitch 1.00.
        CF2Input.PressButton("Jump");
        Play(1);
        Assert.Equal("jump", Track(player));
        Assert.Contains("jump at pitch 1.00", Output);
        for (int i = 0; i < 60; i++) { Play(1); top = System.Math.Max(top, Feet(player)); landed |= controller.collisions.isGroundedThisFrame; }
        Assert.InRange(top, 3.8f, 4.05f); // jumpHeight
        Assert.True(landed);
        Assert.Equal(CharacterStates.Idle, player.currentState);
        Assert.Contains("landing at pitch 1.00", Output);

        // Thirty frames of right input carry the player past the floor's edge at x 10.
        Play(30, x: 1);
        float x = player.transform.position.x;
        Assert.Equal(CharacterStates.Falling, player.currentState);
        Assert.Equal("mid-air", Track(player));
        Play(20);
        // With no input while falling, x stays exactly the same, so the drop is straight down onto
        // the floor at -3.
        Assert.Equal(x, player.transform.position.x);
        Assert.Equal(-3f, Feet(player), 3);
        // The landing animation plays on track 1, not track 0.
        Assert.Equal("land", Track(player, 1));
    }

    [Fact]
    public void Climbs_hangs_jumps_off_and_steps_off_at_a_landing()
    {
        Level.Terrain();
        var player = PlayerOnFloor(3.8f);
        var controller = player.GetComponent<CharacterController2D>();
        Play(30, y: 1);
        Assert.Equal(CharacterStates.Climbing, player.currentState);
        Assert.Equal("grab ladder", Track(player));
        Assert.True(player.transform.position.x > 3.8f); // sliding to the ladder's centre
        float y = player.transform.position.y;
        Assert.True(y > 1.5f);

        // Ten frames without input switch to hanging still, with no track-0 animation and the
        // height held.
        Play(10);
        Assert.Equal(CharacterStates.ClimbingIdle, player.currentState);
        Assert.Null(Track(player));
        Assert.Equal(y, player.transform.position.y);

        // Jump with left input lets go of the ladder, and the player drops to the floor left of x
        // 3.
        CF2Input.PressButton("Jump");
        Play(1, x: -1);
        Assert.False(controller.onLadder);
        Play(90);
        Assert.Equal(0f, Feet(player), 3);
        Assert.True(player.transform.position.x < 3);

        // It walks right until the ladder is detected, climbs until its feet pass 3, then walks
        // right onto the landing.
        PlayUntil(() => controller.collisions.ladderDetected, x: 1);
        PlayUntil(() => Feet(player) > 3, y: 1);
        Play(30, x: 1);
        Assert.False(controller.onLadder);
        Assert.Equal(CharacterStates.Walking, player.currentState);
        Assert.Equal(3f, Feet(player), 3);
        Assert.True(player.transform.position.x > 4.5f);
    }

    [Fact]
    public void A_climb_ends_at_either_end_of_a_ladder_or_goes_on_to_the_next()
    {
        Level.Terrain();
        var player = PlayerOnFloor(4);
        player.transform.position += new Vector3(0, 0, 1); // climbing keeps the character's depth
        bool letGo = false;
        // letGo catches any frame with the feet above 1 where the player is not climbing.
        PlayUntil(() =>
        {
            letGo |= Feet(player) > 1 && player.currentState != CharacterStates.Climbing;
            return Feet(player) > 5.5f;
        }, y: 1);
        Assert.False(letGo); // past the first ladder's top at 3.2 straight on up the next one
        Play(60);
        Assert.Equal(CharacterStates.Idle, player.currentState);
        Assert.Equal(3f, Feet(player), 3); // back down on the landing
        Assert.Equal(1f, player.transform.position.z);

        // Two seconds of down input take it back down to the floor, still at depth 1.
        Play(120, y: -1);
        Assert.Equal(CharacterStates.Idle, player.currentState);
        Assert.Equal(0f, Feet(player), 3);
        Assert.Equal(1f, player.transform.position.z);
    }

    [Fact]
    public void AllowClimb_needs_a_ladder_vertical_input_and_room_that_way()
    {
        var ladder = Level.Ladder(3.5f, 0, 3.2f, 3);
        var player = PlayerOnFloor(4);
        var controller = player.GetComponent<CharacterController2D>();
        var input = player.GetComponent<InputManager2D>();
        bool Allow(bool up, bool down)
        {
            input.inputYAxisUp = up;
            input.inputYAxisDown = down;
            return controller.AllowClimb();
        }

        // Without a ladder, up input alone is refused.
        controller.myLadder = null;
        Assert.False(Allow(true, false));
        controller.myLadder = ladder;
        Assert.False(Allow(false, false));
        Assert.True(Allow(true, false));
        Assert.False(Allow(false, true)); // at the bottom
        // The feet sit 0.8 below the position, as the Move test shows, so this puts them at the
        // ladder's top of 3.2.
        player.transform.position = new Vector3(4, 3.2f + 0.8f);
        Assert.True(Allow(false, true));
        Assert.False(Allow(true, false)); // at the top
    }

    [Fact]
    public void Move_trims_at_walls_floors_and_ceilings_and_flags_the_side()
    {
        Level.Box("Wall", 3, 0, 1, 3, Level.Ground);
        Level.Box("Ceiling", -10, 3, 20, 1, Level.Ground);
        var controller = PlayerOnFloor().GetComponent<CharacterController2D>();
        var transform = controller.transform;

        // A 5-unit move right is trimmed where the right side meets the wall at x 3, leaving the
        // centre at 2.6.
        controller.Move(new Vector3(5, 0));
        Assert.True(controller.collisions.right);
        Assert.Equal(2.6f, transform.position.x, 3);
        controller.Move(new Vector3(-1, 0));
        Assert.False(controller.collisions.right || controller.collisions.left);
        Assert.Equal(1.6f, transform.position.x, 3);

        // The ceiling's underside is at 3, so the centre stops 0.8 below it, at 2.2.
        controller.Move(new Vector3(0, 5));
        Assert.True(controller.collisions.above);
        Assert.Equal(2.2f, transform.position.y, 3);
        // Falling 5 stops on the floor top at 0 with the centre at 0.8.
        controller.Move(new Vector3(0, -5));
        Assert.True(controller.collisions.below && !controller.collisions.above);
        Assert.Equal(0.8f, transform.position.y, 3);
    }

    [Fact]
    public void Dies_on_touching_an_enemy_unless_invincible()
    {
        var player = PlayerOnFloor();
        var enemy = Level.Enemy(-3, 0.5f);
        var invincibilityVFX = EngineLoop.objects.Single(o => o.name == "InvincibilityVFX");
        player.isInvincible = true;
        // While the player is invincible, the enemy walks from x -3 through it to past x 1 without
        // killing it.
        Play(170);
        Assert.True(enemy.transform.position.x > 1);
        Assert.True(invincibilityVFX.activeSelf);
        Assert.Equal(CharacterStates.Idle, player.currentState);

        // Twenty more frames let invincibility run out before the enemy is put on the player.
        Play(20);
        enemy.transform.position = new Vector3(0, 0.5f);
        Play(1);
        Assert.Equal(CharacterStates.Death, player.currentState);
        Assert.Equal("fall", Track(player));
        // The death effect is spawned at the player's x of 0.
        Assert.Contains(EngineLoop.objects, o => o.name == "DeathVFX(Clone)" && o.transform.position.x == 0);
        // Setting another state after death does not take: the player stays dead, falls below -5,
        // and the game ends.
        player.SetState(CharacterStates.Walking);
        Play(60);
        Assert.Equal(CharacterStates.Death, player.currentState);
        Assert.True(player.transform.position.y < -5);
        Assert.True(GameManager.instance.gameOver);
    }

    [Fact]
    public void Invincibility_runs_out_and_refills_for_the_next_time()
    {
        var player = PlayerOnFloor();
        var invincibilityVFX = EngineLoop.objects.Single(o => o.name == "InvincibilityVFX");
        // A second pass checks that invincibility can turn on again after it ran out.
        for (int time = 0; time < 2; time++)
        {
            player.isInvincible = true;
            Play(170);
            Assert.True(player.isInvincible && invincibilityVFX.activeSelf);
            // Invincibility lasts past frame 170 and is over by frame 190.
            Play(20);
            Assert.False(player.isInvincible || invincibilityVFX.activeSelf);
        }
    }

    [Fact]
    public void Collects_a_pickup_once()
    {
        var player = PlayerOnFloor();
        var grape = Level.Grape(2, 0.5f);
        Play(40, x: 1);
        Assert.Equal(1, GameManager.instance.score);
        Assert.Equal("collected", Track(grape));
        // Walking back over the collected grape leaves the score at 1.
        Play(40, x: -1);
        Assert.Equal(1, GameManager.instance.score);
    }

    [Fact]
    public void Walking_plays_varied_footsteps_and_pause_freezes_and_silences_everything()
    {
        var player = PlayerOnFloor(-5);
        var enemy = Level.Enemy(5, 0.5f);
        // An enemy and an active boss let the pause check cover more than the player.
        var bertha = Level.Boss(player, 5, 5);
        bertha.isActive = true;
        Play(60, x: 1);
        // Each footstep line ends with its pitch, read from the last space-separated word.
        var pitches = Output.Split('\n').Where(l => l.StartsWith("sound: footstep")).Select(l => float.Parse(l.Split(' ')[^1])).ToList();
        Assert.Equal(2, pitches.Count);
        Assert.All(pitches, p => Assert.InRange(p, 0.9f, 1.1f));
        // One second of walking prints two footsteps, each within 0.1 of pitch 1 and not equal to
        // each other.
        Assert.NotEqual(pitches[0], pitches[1]);

        GameManager.instance.TogglePause();
        var before = new[] { player.transform.position, enemy.transform.position, bertha.transform.position };
        // The output length saved before pausing shows whether anything prints while paused.
        int printed = Output.Length;
        Play(120, x: 1);
        Assert.Equal(before, new[] { player.transform.position, enemy.transform.position, bertha.transform.position });
        Assert.Equal(printed, Output.Length);

        GameManager.instance.TogglePause();
        Play(60, x: 1);
        // After unpausing, the player moves more than 2 units in a second and footsteps print
        // again.
        Assert.True(player.transform.position.x > before[0].x + 2);
        Assert.Contains("footstep", Output.Substring(printed));
    }
}
