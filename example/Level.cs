// Does Unity's part of loading a scene: builds the level's objects in code, with the values an
// inspector would hold. The tests build their scenes with the same pieces.
using System.Reflection;
using Spine;
using Spine.Unity;
using UnityEngine;

public class Level
{
    public const int Ground = 8, Ladders = 9, LadderLandings = 10, OffLadder = 11, PlayerLayer = 12, EnemyLayer = 13, Pickups = 14;
    public const int Solid = (1 << Ground) | (1 << LadderLandings);

    public Character2D player;
    public Enemy2D enemy;
    public Bertha bertha;
    public Camera camera;
    public GameManager game;
    public BezierCurve curve;

    public static BoxCollider2D Box(string name, float left, float bottom, float width, float height, int layer, bool trigger = false)
    {
        var box = new GameObject(name) { layer = layer }.AddComponent<BoxCollider2D>();
        box.transform.position = new Vector3(left + width / 2, bottom + height / 2);
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    // A ladder from the floor at bottom up to top, with a thin landing at each end; the bottom one
    // lies in the floor, where only Enemy2D's landing check sees it.
    public static BoxCollider2D Ladder(float left, float bottom, float top, float landingTop)
    {
        Box("Ladder landing", left, landingTop - 0.05f, 1, 0.05f, LadderLandings);
        Box("Ladder landing", left, bottom - 0.05f, 1, 0.05f, LadderLandings);
        return Box("Ladder", left, bottom + 0.01f, 1, top - bottom - 0.01f, Ladders, true);
    }

    static Transform Child(string name, Component parent, float y)
    {
        var child = new GameObject(name).transform;
        child.parent = parent.transform;
        child.localPosition = new Vector3(0, y);
        return child;
    }

    static SkeletonAnimation Skeleton(GameObject owner, string animation = null, string eventName = null)
    {
        var skeletonAnimation = owner.AddComponent<SkeletonAnimation>();
        if (animation != null)
        {
            // Placeholder art: one second long, with the event keyed twice.
            var keyed = skeletonAnimation.skeletonData.FindAnimation(animation);
            keyed.events.Add(new Spine.Event(eventName, 0.25f));
            keyed.events.Add(new Spine.Event(eventName, 0.75f));
        }
        return skeletonAnimation;
    }

    static void Masks(CharacterController2D controller)
    {
        controller.collisionMask = Solid;
        controller.ladderMask = 1 << Ladders;
        controller.ladderLandingMask = 1 << LadderLandings;
    }

    public static Character2D Player(float x, float y)
    {
        var go = new GameObject("Player") { tag = "Player", layer = PlayerLayer };
        go.transform.position = new Vector3(x, y);
        go.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 1.6f);
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        Masks(go.AddComponent<CharacterController2D>());
        go.AddComponent<InputManager2D>();
        var player = go.AddComponent<Character2D>();
        player.moveSpeed = 6;
        player.characterHead = Child("Head", player, 0.8f);
        player.characterFoot = Child("Foot", player, -0.8f);
        player.jumpSFX = new AudioClip("jump");
        player.landingSFX = new AudioClip("landing");
        player.walkSFX = new AudioClip("footstep");
        player.deathVFX = new GameObject("DeathVFX");
        player.deathVFX.SetActive(false);
        var invincibilityVFX = Child("InvincibilityVFX", player, 0).gameObject;
        invincibilityVFX.SetActive(false);
        // A [SerializeField] private field, filled as Unity fills it from the scene.
        typeof(Character2D).GetField("invincibilityVFX", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(player, invincibilityVFX);
        Skeleton(go, "move right/left", "walk");
        return player;
    }

    public static Enemy2D Enemy(float x, float y)
    {
        var go = new GameObject("Enemy") { tag = "Enemy", layer = EnemyLayer };
        go.transform.position = new Vector3(x, y);
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        Masks(go.AddComponent<EnemyController2D>());
        var enemy = go.AddComponent<Enemy2D>();
        enemy.moveSpeed = 2;
        enemy.OffLadderMask = 1 << OffLadder;
        enemy.attackSFX = new AudioClip("enemy attack");
        enemy.characterFoot = Child("Foot", enemy, -0.5f);
        Skeleton(go);
        return enemy;
    }

    public static GameManager Managers(Character2D player)
    {
        var go = new GameObject("Game");
        var game = go.AddComponent<GameManager>();
        game.player = player;
        go.AddComponent<AudioSource>();
        go.AddComponent<SoundManager>();
        var data = go.AddComponent<DataContainer>();
        data.berthaFlight = new AudioClip("wing flap");
        data.berthaAttack = new AudioClip("bertha attack");
        data.invincibilityTimer = 3;
        return game;
    }

    public static Bertha Boss(Character2D target, float x, float y)
    {
        var go = new GameObject("Bertha") { layer = EnemyLayer };
        go.transform.position = new Vector3(x, y);
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        Skeleton(go, "mid-air", "wingflap");
        var bertha = go.AddComponent<Bertha>();
        bertha.player = target.transform;
        return bertha;
    }

    public static Camera Camera(Character2D target, BezierSpline spline)
    {
        var go = new GameObject("Camera");
        go.transform.position = new Vector3(0, 0, -10);
        var camera = go.AddComponent<Camera>();
        go.AddComponent<CameraFollow>().player = target.transform;
        go.AddComponent<CameraCue>().playZoomLevel = 5;
        var movement = go.AddComponent<SplineMovement>();
        movement.spline = spline;
        movement.duration = 2;
        return camera;
    }

    public static BezierSpline Spline(params Vector3[] points)
    {
        var spline = new GameObject("Intro spline").AddComponent<BezierSpline>();
        spline.points = points;
        return spline;
    }

    public static PickUp Grape(float x, float y)
    {
        var grape = Box("Grape", x - 0.25f, y - 0.25f, 0.5f, 0.5f, Pickups, true).gameObject;
        grape.tag = "Pickup";
        Skeleton(grape);
        return grape.AddComponent<PickUp>();
    }

    // The floor runs from a wall on the left to a ledge at x = 14, with a low fence at x = -2 that
    // the enemy turns at and the player jumps onto. The ladder at x = 3.5 to 4.5 climbs past a landing
    // beside an upper floor at y = 3 onto a second ladder, with the off-ladder marker above it.
    public static void Terrain()
    {
        Box("Floor", -10, -1, 24, 1, Ground);
        Box("Wall", -11, -1, 1, 6, Ground);
        Box("Fence", -2, 0, 0.5f, 1, Ground);
        Box("Lower floor", 14, -3, 6, 1, Ground);
        Ladder(3.5f, 0, 3.2f, 3);
        Box("Upper ladder", 3.5f, 3.2f, 1, 2.3f, Ladders, true);
        Box("Upper floor", 4.5f, 2.5f, 4.5f, 0.5f, Ground);
        Box("Off-ladder marker", 3.5f, 4.2f, 1, 0.2f, OffLadder, true);
        Box("Camera cue zone", -9, 0, 2, 3, 0, true).gameObject.AddComponent<CameraCueZone>().zoomLevel = 3;
    }

    public static Level Build()
    {
        var level = new Level();
        Terrain();
        level.player = Player(-6, 1.5f);
        level.game = Managers(level.player);
        level.enemy = Enemy(1, 0.5f);
        Grape(-4, 0.5f);
        Grape(8, 0.5f);
        level.bertha = Boss(level.player, 0, 5);
        level.camera = Camera(level.player, Spline(new Vector3(-10, 8), new Vector3(-5, 10), new Vector3(0, 10), new Vector3(5, 6),
            new Vector3(8, 3), new Vector3(0, 1), new Vector3(-6, 1)));
        level.curve = new GameObject("Curve").AddComponent<BezierCurve>();
        // Unity calls Reset when the component is added in the editor.
        level.curve.Reset();
        return level;
    }
}
