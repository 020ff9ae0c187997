/*
 * Runs enemies through whole scenes. A walker patrols a floor, climbs ladders both ways with a
 * cooldown between tries, eats grapes and attacks a close player. A boss waits until activated,
 * then flies at the player and attacks on touch. Results come from position, state, the skeleton's
 * facing and first animation track, and the printed sound lines.
 */
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class EnemyTests : Scene
{
    [Fact]
    public void Patrols_at_its_speed_and_turns_at_walls_and_ledges()
    {
        Level.Box("Floor", -10, -1, 20, 1, Level.Ground);
        Level.Box("Wall", -6, 0, 1, 3, Level.Ground);
        var enemy = Level.Enemy(0, 0.5f);
        var skeleton = enemy.GetComponent<SkeletonAnimation>().skeleton;
        Play(31);
        // 31 frames, about half a second, move it about one unit to the right.
        Assert.Equal(1f, enemy.transform.position.x, 1);
        Assert.Equal("move left/right", Track(enemy));

        float least = 0, most = 0;
        bool facedLeft = false;
        // Twenty seconds of single frames record how far it reaches each way and whether it ever
        // faced left.
        for (int i = 0; i < 60 * 20; i++)
        {
            Play(1);
            least = System.Math.Min(least, enemy.transform.position.x);
            most = System.Math.Max(most, enemy.transform.position.x);
            facedLeft |= skeleton.FlipX;
        }
        // It turns near the floor's end at x 10 and short of the wall, whose right face is at x
        // -5.
        Assert.InRange(most, 9.4f, 10f);
        Assert.InRange(least, -4.3f, -4.2f);
        Assert.True(facedLeft);
        // An unchanged height shows it never stepped off the ledge.
        Assert.Equal(0.5f, enemy.transform.position.y, 3);
    }

    [Fact]
    public void Climbs_up_a_ladder_turns_at_the_marker_and_steps_off_at_the_landing()
    {
        Level.Terrain();
        var enemy = Level.Enemy(1, 0.5f);
        // Walking right from x 1, it starts climbing at the ladder's x of 4.
        PlayUntil(() => enemy.currentState == CharacterStates.Climbing);
        Assert.Equal(4f, enemy.transform.position.x, 3);
        Assert.Equal("move up/down", Track(enemy));

        float highest = 0;
        PlayUntil(() =>
        {
            highest = System.Math.Max(highest, enemy.transform.position.y);
            return enemy.currentState != CharacterStates.Climbing;
        });
        Assert.InRange(highest, 4.2f, 4.3f); // the marker's bottom
        Play(30);
        Assert.Equal(CharacterStates.Walking, enemy.currentState);
        // After the climb it walks on the landing with its feet at 3.
        Assert.Equal(3f, Feet(enemy), 3);
    }

    [Fact]
    public void Climbs_down_from_the_top_and_tries_a_ladder_once_per_cooldown()
    {
        Level.Terrain();
        var enemy = Level.Enemy(6, 3.5f);
        var declined = new List<int>();
        int frame = 0;
        for (; frame < 60 * 30 && enemy.currentState != CharacterStates.Climbing; frame++)
        {
            float timer = enemy.ladderTimer;
            Play(1);
            // A declined try is a frame where the timer leaves its full value of 3 while the loop
            // goes on; the loop stops as soon as climbing starts.
            if (timer == 3 && enemy.ladderTimer < 3) declined.Add(frame);
        }
        Assert.Single(declined); // the first coin flip of this seed declines, the second climbs
        // At least 180 frames, three seconds at 60 a second, pass between the declined try and the
        // climb.
        Assert.True(frame - declined[0] >= 180);
        float y = enemy.transform.position.y;
        Play(30);
        Assert.True(enemy.transform.position.y < y - 1);

        // A long frame carries the climb deep into reach of a marker below; it turns back up once.
        Level.Box("Off-ladder marker", 3.5f, 0.5f, 1, 0.2f, Level.OffLadder, true);
        Play(5);
        // One 1/20 s frame, three normal frames long, moves the climb a long way in a single step.
        EngineLoop.Frame(1 / 20f);
        float lowest = enemy.transform.position.y;
        Play(40);
        Assert.InRange(lowest, 1.55f, 1.65f);
        Assert.True(enemy.transform.position.y > lowest + 1);
    }

    [Fact]
    public void Eats_grapes_and_attacks_the_player_then_walks_on()
    {
        Level.Box("Floor", -10, -1, 20, 1, Level.Ground);
        var player = Level.Player(-8, 0.85f);
        Level.Managers(player);
        var enemy = Level.Enemy(0, 0.5f);
        var grape = Level.Grape(2, 0.5f);
        Play(40);
        Assert.Equal(CharacterStates.Eating, enemy.currentState);
        Assert.Equal("eat", Track(enemy));
        Assert.Equal("collected", Track(grape));
        float x = enemy.transform.position.x;
        Play(30);
        Assert.Equal(x, enemy.transform.position.x);
        Play(20);
        Assert.Equal(CharacterStates.Walking, enemy.currentState);
        Assert.True(enemy.transform.position.x > x);

        player.isInvincible = true;
        // The player is put 0.6 left of and 0.3 above the enemy, and it is invincible, so the
        // touch does not kill it.
        player.transform.position = enemy.transform.position + new Vector3(-0.6f, 0.3f);
        Play(1);
        Assert.Equal(CharacterStates.Attacking, enemy.currentState);
        Assert.Equal("attack", Track(enemy));
        Assert.True(enemy.GetComponent<SkeletonAnimation>().skeleton.FlipX);
        Assert.Contains("sound: enemy attack", Output);
        Play(60);
        Assert.Equal(CharacterStates.Walking, enemy.currentState);
        // Having turned left to attack, it then walks left, back past the spot where it finished
        // eating.
        Assert.True(enemy.transform.position.x < x);
    }

    [Fact]
    public void Bertha_idles_flies_at_the_player_returns_on_reset_and_attacks_on_touch()
    {
        var player = PlayerOnFloor();
        var bertha = Level.Boss(player, 6, 0.8f);
        var skeleton = bertha.GetComponent<SkeletonAnimation>().skeleton;
        Play(30);
        Assert.Equal(new Vector3(6, 0.8f), bertha.transform.position);
        Assert.Equal("idle-1", Track(bertha));

        bertha.isActive = true;
        Play(120);
        // Two seconds take it from x 6 to 2, and the flip faces it left toward the player at 0.
        Assert.Equal(2f, bertha.transform.position.x, 1); // 2 units a second
        Assert.True(skeleton.FlipX);
        Assert.Equal("mid-air", Track(bertha));
        Assert.Contains("sound: wing flap", Output);
        Play(60);
        // Within another second it reaches the player, and one attack sound line is printed.
        Assert.Single(Output.Split('\n'), l => l.StartsWith("sound: bertha attack"));

        bertha.Attack();
        bertha.Reset();
        Assert.Contains("Betha Attack", Output);
        Play(60);
        Assert.Equal(2.5f, (bertha.transform.position - player.transform.position).magnitude, 1); // 25% faster
        bertha.transform.position = player.transform.position;
        Play(1);
        Assert.Single(Output.Split('\n'), l => l.StartsWith("sound: bertha attack"));
    }
}
