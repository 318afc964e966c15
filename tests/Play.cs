using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a clean engine stand-in with the example's scenes and "Main Menu" loaded,
// and plays as a person does: clicks on names, touches, keys and frames.
public abstract class Play : IDisposable
{
    protected Play()
    {
        // Statics outlive scenes and tests, so each one is reset here, with aim sensitivity back
        // to 240.
        Host.Reset();
        Host.output = null;
        MainMenu.regionPing = string.Empty;
        MainMenu.playedAd = false;
        MainMenu.playerName = null;
        PlayerCharacterControllerOffline.aimSensitivity = 240;
        Scenes.Register();
        Host.Load("Main Menu");
        Host.Step();
    }

    // the scripts must run without an error (the offline player's Invoke of a SetName it lacks is the first commit's own)
    public void Dispose()
    {
        Assert.DoesNotContain(Host.log, l => l.StartsWith("error") && !l.Contains(".SetName couldn't be called"));
    }

    protected static void Frames(int n = 3)
    {
        for (int i = 0; i < n; i++) Host.Step();
    }

    protected static void Wait(float seconds) { Host.Run(seconds); }

    protected static void Click(string name)
    {
        // The visibility check fails the test at the control it cannot find, rather than at a
        // later assertion.
        Assert.True(Host.OnScreen(name), name + " is not on screen");
        Host.Click(name);
        // Three frames let the interface react to the click.
        Frames();
    }

    protected static void Type(string text)
    {
        Host.Type(text);
        Frames();
    }

    protected static void Key(KeyCode key, int times = 1)
    {
        // One frame per key press, then two more for the effects to show.
        for (int i = 0; i < times; i++)
        {
            Host.Key(key);
            Frames(1);
        }
        Frames(2);
    }

    /// <summary>
    /// A control counts as drawn when either its style or its text matches.
    /// </summary>
    protected static bool Drawn(string name) { return Host.controls.Exists(c => c.style == name || c.text == name); }

    protected static string Scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

    protected static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    // a drag on the left half of the screen, held for that long
    protected static void Walk(float seconds)
    {
        // Finger 0 drags 200 pixels while staying on the left half.
        Host.Touch(300, 200, TouchPhase.Began, 0);
        Host.Step();
        Host.Touch(300, 400, TouchPhase.Moved, 0);
        Host.Step();
        Wait(seconds);
        Host.Touch(300, 400, TouchPhase.Ended, 0);
        Frames();
    }

    protected static void StartMission(int n)
    {
        Click("America");
        Click("Play");
        Click("Offline");
        Click("Campaign");
        // Missions start at 1, so n - 1 right arrows reach mission n. The 4-second wait covers the
        // loading screen.
        for (int i = 1; i < n; i++) Click("RightArrow");
        Click("Mission " + n);
        Wait(4);
        Assert.Equal("Mission " + n, Scene);
    }

    protected static void EnterName(string name)
    {
        Type(name);
        Click("Accept");
    }
}
