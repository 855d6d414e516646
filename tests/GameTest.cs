using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a fresh scene built as the example builds it, with no preferences, and drives it with the example's commands.
public abstract class GameTest : IDisposable
{
    readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();

    protected GameTest()
    {
        PlayerPrefs.DeleteAll();
        Application.platform = RuntimePlatform.LinuxPlayer;
        Input.SetMouseButton(false);
        Input.SetTouches();
        foreach (string axis in new[] { "Vertical", "Horizontal", "Mouse ScrollWheel" }) Input.SetAxis(axis, 0);
        Input.SetKey(KeyCode.LeftControl, false);
        Scenes.Register();
        Console.SetOut(output);
        Load("garage");
    }

    public void Dispose() => Console.SetOut(console);

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        EngineLoop.Frame();
        Commands.Show();
    }

    // Runs the commands and returns all that was printed since the last call.
    protected string Run(params string[] commands)
    {
        foreach (string command in commands) Commands.Execute(command);
        string printed = output.ToString();
        output.GetStringBuilder().Clear();
        return printed;
    }

    protected static GameObject Find(string name) => Commands.Find(name);
    protected static T Get<T>(string name) => Find(name).GetComponent<T>();
    protected static string Text(string name) => Get<Text>(name).text;
}
