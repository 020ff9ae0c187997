// The stand-in host: plays the level from commands typed on standard input.
using System;
using System.Linq;
using ControlFreak2;
using Spine.Unity;
using UnityEngine;

public static class Program
{
    const string Help = "commands (N frames of 1/60 s, 1 when left out): right N, left N, up N, down N, wait N, jump, pause, invincible, boss, reset, attack";

    public static void Main()
    {
        UnityEngine.Random.InitState(1);
        var level = Level.Build();
        var curve = level.curve;
        Console.WriteLine($"curve at t = 0.5: point {curve.GetPoint(0.5f)}, velocity {curve.GetVelocity(0.5f)}, direction {curve.GetDirection(0.5f)}");
        Console.WriteLine(Help);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int frames = words.Length > 1 && int.TryParse(words[1], out var n) ? n : 1;
            float x = 0, y = 0;
            switch (words.Length > 0 ? words[0] : "")
            {
                case "right": x = 1; break;
                case "left": x = -1; break;
                case "up": y = 1; break;
                case "down": y = -1; break;
                case "wait": break;
                case "jump": CF2Input.PressButton("Jump"); break;
                case "pause": GameManager.instance.TogglePause(); break;
                case "invincible": level.player.isInvincible = true; break;
                case "boss": level.bertha.isActive = true; break;
                case "reset": level.bertha.Reset(); break;
                case "attack": level.bertha.Attack(); break;
                default: Console.WriteLine(Help); continue;
            }
            Play(frames, x, y);
            Console.WriteLine(Status(level));
        }
    }

    // Holds the input for the given frames of 1/60 s, then lets go.
    public static void Play(int frames, float x = 0, float y = 0)
    {
        CF2Input.SetAxis("Horizontal", x);
        CF2Input.SetAxis("Vertical", y);
        for (int i = 0; i < frames; i++) EngineLoop.Frame(1 / 60f);
        CF2Input.SetAxis("Horizontal", 0);
        CF2Input.SetAxis("Vertical", 0);
    }

    // The animation playing on a track, or null.
    public static string Track(Component owner, int track = 0) =>
        owner.GetComponent<SkeletonAnimation>().state.GetCurrent(track)?.animation.Name;

    static string Animation(Component owner) =>
        Track(owner, 1) == null ? Track(owner) ?? "-" : Track(owner) + " + " + Track(owner, 1);

    static string Status(Level level)
    {
        var player = level.player;
        var facing = player.GetComponent<SkeletonAnimation>().skeleton.FlipX ? "left" : "right";
        return $"t={Time.time:0.00}s player {(Vector2)player.transform.position} {player.currentState} facing {facing} [{Animation(player)}]"
            + $" | enemy {(Vector2)level.enemy.transform.position} {level.enemy.currentState} [{Animation(level.enemy)}]"
            + $" | bertha {(Vector2)level.bertha.transform.position} | camera {(Vector2)level.camera.transform.position} size {level.camera.orthographicSize:0.00}"
            + $" | score {GameManager.instance.score} | paused {GameManager.instance.isPaused} | game over {GameManager.instance.gameOver}"
            + $" | effects: {string.Join(", ", EngineLoop.objects.Where(o => o.activeSelf && o.name.Contains("VFX")).Select(o => o.name))}";
    }
}
