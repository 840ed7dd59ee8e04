/*
 * Drives the game through the same entry points a player uses and reads back what the screen
 * shows. Each test object gets its own save folder, a fixed culture and a seeded launch, and
 * Player's static objects are cleared on every launch and on dispose, which is why test
 * parallelization is turned off. Clicks and key presses go through Program, time only advances
 * through Player.Run, and screen reads parse Program.Look lines of the form "name: value", with
 * the last line listing the buttons. Calm, Place and Crash set up the track so a test can position
 * obstacles exactly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game as the start does: MainScene.Build, then buttons, keys and time.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// A fresh folder per test object, named with a GUID in N format (32 hex digits, no hyphens).
    /// Launch keeps it, so data saved before a relaunch within one test is read back; Dispose
    /// deletes it.
    /// </summary>
    private readonly string saveFolder = Path.Combine(Path.GetTempPath(), "runner-tests-" + Guid.NewGuid().ToString("N"));
    protected GameObject scene;

    protected GameTest()
    {
        CultureInfo.CurrentUICulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-GB");
        Application.persistentDataPath = saveFolder;
        Launch();
    }

    public void Dispose()
    {
        Player.Clear();
        if (Directory.Exists(saveFolder)) Directory.Delete(saveFolder, true);
    }

    protected void Launch()
    {
        // Clearing first drops the previous scene's objects. Seed 42 makes UnityEngine.Random
        // repeat its sequence on each launch, and one frame lets the new scene start before the
        // test acts.
        Player.Clear();
        UnityEngine.Random.InitState(42);
        scene = MainScene.Build();
        Player.Frame();
    }

    protected static GameWorldController World => MainController.i.gameWorldController;
    protected static CharacterController Character => MainController.i.characterController;
    protected static PlayerController.PlayerData Data => PlayerController.Data;

    /// <summary>
    /// Program.Click returns an empty string on success and a message otherwise, such as "Claim is
    /// not interactable".
    /// </summary>
    protected void Click(string button) => Assert.Equal(string.Empty, Program.Click(scene, button));
    protected void Key(string key) => Program.Execute(scene, "key " + key).ToList();
    protected static void Wait(float seconds) => Player.Run(seconds);

    protected string Text(string name)
    {
        var line = Program.Look(scene).FirstOrDefault(l => l.StartsWith(name + ": "));
        // For the line "Distance: 12 m" and the name "Distance", this returns "12 m"; it returns
        // null when no line matches.
        return line?.Substring(name.Length + 2);
    }

    protected List<string> Texts(string name)
    {
        return Program.Look(scene).Where(l => l.StartsWith(name + ": ")).Select(l => l.Substring(name.Length + 2)).ToList();
    }

    protected string[] Buttons()
    {
        return Program.Look(scene).Last().Substring("buttons: ".Length).Split(", ", StringSplitOptions.RemoveEmptyEntries);
    }

    protected void StartRun()
    {
        Click("Play");
        Wait(2);
        if (Buttons().Contains("GotIt")) Click("GotIt");
        Wait(1.5f);
    }

    // Only one obstacle, far away: the generator adds nothing while it is the last one, and a test places its own.
    protected static void Calm()
    {
        var container = World.obstacleContainer;
        container.destroyAllChildObjects();
        container.addOnPosition(UnityEngine.Object.Instantiate(container.obstaclePrefabs[1], container.transform), 500);
    }

    protected static T Place<T>(T prefab, float ahead) where T : Movable
    {
        var container = World.obstacleContainer;
        return (T)container.addOnPosition(UnityEngine.Object.Instantiate(prefab, container.transform), Character.transform.position.x + ahead, true);
    }

    protected static Obstacle Box => World.obstacleContainer.obstaclePrefabs[0];

    protected static void Crash()
    {
        // Every 2.5 s another box is placed 3 units ahead until the runner dies, then one more
        // second is waited.
        while (!Character.isDead)
        {
            Place(Box, 3);
            Wait(2.5f);
        }
        Wait(1);
    }

    protected static int Distance => (int)World.TOTAL_DISTANCE;
}
