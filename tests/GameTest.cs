using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a fresh install: no objects, an empty PlayerPrefs file, the game's and the
/// stand-ins' statics set anew as in a new process, and UI_Scene loaded by the example's start.
/// </summary>
public abstract class GameTest
{
    static readonly string prefsFile = Path.Combine(Path.GetTempPath(), "game-tests-playerprefs.txt");
    readonly StringWriter output = new StringWriter();

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefsFile);
        Environment.SetEnvironmentVariable("ADMOB_REWARDED_FILL", null);
        File.Delete(prefsFile);
        Restart();
    }

    /// <summary>
    /// Quits and starts the game again, as a new process: only the PlayerPrefs file is kept. The game's
    /// and the stand-ins' statics all start as null, but for the engine's, which Engine.Reset sets.
    /// </summary>
    protected void Restart()
    {
        foreach (Type type in new[] { typeof(UIManager), typeof(GameObject) }.SelectMany(t => t.Assembly.GetTypes()))
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!type.IsGenericTypeDefinition && !field.IsLiteral && !field.IsInitOnly && !field.FieldType.IsValueType)
                {
                    field.SetValue(null, null);
                }
            }
        }
        Engine.Reset();
        Console.SetOut(output);
        Program.Launch();
    }

    /// <summary>Types the commands and returns what the game printed for them.</summary>
    protected string Run(params string[] commands)
    {
        int start = output.ToString().Length;
        foreach (string command in commands)
        {
            Program.Run(command);
        }
        return output.ToString().Substring(start);
    }

    /// <summary>All that the game printed since the test began.</summary>
    protected string Printed
    {
        get { return output.ToString(); }
    }

    protected static bool Active(string name)
    {
        return Engine.SceneObjects().Any(go => go.activeInHierarchy && go.name == name);
    }

    protected static GameObject Find(string name)
    {
        return Engine.SceneObjects().First(go => go.activeInHierarchy && go.name == name);
    }

    protected static string Label(string name)
    {
        return Find(name).GetComponent<UnityEngine.UI.Text>().text;
    }

    protected static bool Interactable(string name)
    {
        return Find(name).GetComponent<UnityEngine.UI.Button>().interactable;
    }

    /// <summary>Saves PlayerPrefs as an earlier session left them, then restarts.</summary>
    protected void Saved(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        Restart();
    }

    protected void Paid(string sku)
    {
        AndroidInAppPurchaseManager.ActionProductPurchased(new BillingResult(true, "Paid", sku));
    }

    protected string StartLevel(int level)
    {
        return Run("click Play", "click Select", "click " + level);
    }
}
