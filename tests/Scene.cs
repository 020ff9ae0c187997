using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds its own scene from the example's pieces and plays it with the example's loop.
public abstract class Scene : IDisposable
{
    private readonly StringWriter output = new StringWriter();
    private readonly TextWriter console = Console.Out;

    protected Scene()
    {
        EngineLoop.Clear();
        UnityEngine.Random.InitState(3);
        Console.SetOut(output);
    }

    public void Dispose() => Console.SetOut(console);

    // What was printed: sounds and log lines.
    protected string Output => output.ToString();

    protected static void Play(int frames, float x = 0, float y = 0) => Program.Play(frames, x, y);

    // Plays frames until done, for at most thirty seconds.
    protected static void PlayUntil(Func<bool> done, float x = 0, float y = 0)
    {
        for (int frames = 0; frames < 60 * 30 && !done(); frames++) Play(1, x, y);
    }

    // A floor whose top is y = 0 from x = -10 to 10, with a player standing on it at x.
    protected static Character2D PlayerOnFloor(float x = 0)
    {
        Level.Box("Floor", -10, -1, 20, 1, Level.Ground);
        var player = Level.Player(x, 0.85f);
        Level.Managers(player);
        Play(70);
        return player;
    }

    protected static string Track(Component owner, int track = 0) => Program.Track(owner, track);

    protected static float Feet(Character2D character) => character.characterFoot.position.y;
}
