// Builds scene 0 through the example's own scene code and drives it with the start's commands.
using System;
using System.IO;
using System.Linq;
using FishNet.Connection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
    public static Character Me => Character.main;

    // A new game: scene 0 built anew with no input held, and one frame run, as the start does.
    public static string New(params string[] commands)
    {
        Run("axis Horizontal 0", "axis Vertical 0", "key LeftShift up", "release 0", "release 1", "mouse 400 300");
        Scene0.Load();
        Engine.Frame();
        return Run(commands);
    }

    // Runs the commands and returns what they printed, logs included.
    public static string Run(params string[] commands)
    {
        TextWriter console = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            foreach (string command in commands) printed.Write(Program.Run(command));
        }
        finally
        {
            Console.SetOut(console);
        }
        return printed.ToString();
    }

    // Hosts, puts your character still at the origin and every other body still in a far corner.
    public static void Host(string name = "Ana")
    {
        New("name " + name, "host");
        foreach (var body in Engine.Active<Rigidbody>())
        {
            body.velocity = Vector3.zero;
            body.position = body.gameObject == Me.gameObject ? Vector3.zero : new Vector3(3.5f, 3.5f);
        }
        Run("frames 1");
    }

    // A second player's character, spawned for another connection.
    public static Character Other(Vector3 position)
    {
        var other = UnityEngine.Object.Instantiate(Player.networkPlayer.charPrfb);
        Me.Spawn(other.gameObject, new NetworkConnection(1));
        other.transform.position = position;
        other.rigbod.velocity = Vector3.zero;
        return other;
    }

    public static void Near(Vector3 expected, Vector3 actual) =>
        Assert.True((expected - actual).magnitude < 1e-3f, $"expected {expected}, got {actual}");

    public static T Find<T>(string name) where T : Component =>
        Engine.Active<T>().First(c => c.gameObject.name == name);
}
