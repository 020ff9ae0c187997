/*
 * Checks the camera in whole scenes and the curve maths under it. Given a spline, the camera flies
 * it at intro size, then logs a handoff and follows the player at play size. Without a spline it
 * logs an error and follows at once, and cue zones change its size while the player is inside. The
 * curve cases check point weights, tangents, clamping of t and how t spreads over segments.
 */
using UnityEngine;
using Xunit;

public class CameraTests : Scene
{
    /// <summary>
    /// Seven points make two cubic segments joined at Path[3], so the spline's middle is (3,0) and
    /// its end is (6,0).
    /// </summary>
    static readonly Vector3[] Path = { new Vector3(0, 0), new Vector3(1, 3), new Vector3(2, 3), new Vector3(3, 0), new Vector3(4, -3), new Vector3(5, -3), new Vector3(6, 0) };

    [Fact]
    public void Flies_the_intro_spline_then_follows_the_player_at_the_play_zoom()
    {
        var player = PlayerOnFloor(-3);
        var spline = Level.Spline(Path);
        // Moving the spline to (10,10) offsets its world points, so the middle (3,0) is expected
        // at (13,10).
        spline.transform.position = new Vector3(10, 10);
        var camera = Level.Camera(player, spline);
        Play(60);
        Assert.Equal(13f, camera.transform.position.x, 3); // the spline's middle, after half of 2 s
        Assert.Equal(10f, camera.transform.position.y, 3);
        Assert.Equal(6f, camera.orthographicSize);
        Assert.DoesNotContain("FollowCam Enabled.", Output);

        // The player setup already ran 70 frames before the camera existed, so 60 plus 61 frames
        // here is just past two seconds of camera time.
        Play(61);
        Assert.Contains("FollowCam Enabled.", Output);
        Assert.Equal(5f, camera.orthographicSize);
        Play(30, x: 1);
        Assert.Equal(player.transform.position.x, camera.transform.position.x);
        Assert.Equal(player.transform.position.y, camera.transform.position.y);
        Assert.Equal(-10f, camera.transform.position.z);
    }

    [Fact]
    public void Without_a_spline_logs_an_error_and_follows_from_the_start()
    {
        var player = PlayerOnFloor(-3);
        var camera = Level.Camera(player, null);
        Play(2);
        Assert.Contains("ERROR: No spline found.", Output);
        Assert.Equal(5f, camera.orthographicSize);
        Assert.Equal(-3f, camera.transform.position.x);
    }

    [Fact]
    public void Cue_zones_zoom_while_the_player_is_inside()
    {
        var player = PlayerOnFloor(-3);
        var camera = Level.Camera(player, null);
        // The player starts at x -3 and walks right, and the test expects it inside this zone
        // after 40 frames and past it after 80.
        Level.Box("Zone", 0, 0, 2, 3, 0, true).gameObject.AddComponent<CameraCueZone>().zoomLevel = 3;
        Play(40, x: 1);
        Assert.Equal(3f, camera.orthographicSize);
        Play(40, x: 1);
        Assert.Equal(5f, camera.orthographicSize);
    }

    [Fact]
    public void A_cue_zone_with_no_camera_cue_logs_an_error()
    {
        Level.Box("Zone", 0, 0, 2, 3, 0, true).gameObject.AddComponent<CameraCueZone>();
        Play(1);
        Assert.Contains("ERROR: No Camera Cue instance in the scene.", Output);
    }

    [Fact]
    public void A_curve_gives_world_points_velocity_and_direction()
    {
        var curve = new GameObject("Curve").AddComponent<BezierCurve>();
        curve.transform.position = new Vector3(1, 2);
        curve.Reset();
        Assert.Equal(new Vector3(3.5f, 2), curve.GetPoint(0.5f));
        Assert.Equal(new Vector3(5, 2), curve.GetPoint(1));
        Assert.Equal(new Vector3(3, 0), curve.GetVelocity(0.5f));
        Assert.Equal(new Vector3(1, 0), curve.GetDirection(0.2f));
    }

    [Fact]
    public void Bezier_weights_clamping_and_spline_segments()
    {
        Vector3 x = new Vector3(1, 0), y = new Vector3(0, 1), z = new Vector3(0, 0, 1), o = Vector3.zero;
        // At t 0.5 the quadratic weights are 0.25, 0.5 and 0.25, and the unit axes put each weight
        // in its own component.
        Assert.Equal(new Vector3(0.25f, 0.5f, 0.25f), Bezier.GetPoint(x, y, z, 0.5f));
        Assert.Equal(new Vector3(0.125f, 0.375f, 0.375f), Bezier.GetPoint(x, y, z, o, 0.5f));
        Assert.Equal(z, Bezier.GetPoint(x, y, z, 2));
        Assert.Equal(x, Bezier.GetPoint(x, y, z, o, -1));
        // The start tangent is 2(p1 - p0) = 2((0,1) - (1,0)) = (-2,2).
        Assert.Equal(new Vector3(-2, 2), Bezier.GetFirstDerivative(x, y, z, 0));

        var spline = Level.Spline(Path);
        Assert.Equal(Path[3], spline.GetPoint(0.5f));
        // Spline t 0.25 is halfway through the first segment: x = 0.375·1 + 0.375·2 + 0.125·3 =
        // 1.5 and y = 0.375·3 + 0.375·3 = 2.25.
        Assert.Equal(new Vector3(1.5f, 2.25f), spline.GetPoint(0.25f));
        Assert.Equal(new Vector3(4.5f, -2.25f), spline.GetPoint(0.75f));
        Assert.Equal(Path[6], spline.GetPoint(3));
    }
}
