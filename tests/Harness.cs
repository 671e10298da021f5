// Test helper: starts the app as the player does (a fresh start: the scripts' static fields back to
// their first values, scene Loader, then Main) with its own data root, and runs player commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class App : IDisposable
{
    static readonly TextWriter console = Console.Out;
    static Dictionary<FieldInfo, object> firstValues;
    public readonly StringWriter Log = new StringWriter();
    public readonly string DataRoot;
    /// <summary>The app's own folder (FileManager.getDefaultPath) under this data root.</summary>
    public readonly string Folder;
    public readonly Commands Player;
    /// <summary>Set by a test whose error path lets an exception reach the console, as the app does.</summary>
    public bool AllowExceptions;
    /// <summary>Where the app's requests go while no web stand-in runs: a closed port of this machine, so none leaves it.</summary>
    public const string Offline = "http://127.0.0.1:1";

    public App(string dataRoot = null)
    {
        DataRoot = dataRoot ?? Path.Combine(Path.GetTempPath(), "sculpt-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataRoot);
        Folder = FolderOf(DataRoot);
        Environment.SetEnvironmentVariable("SCULPT_WEB_BASE", Environment.GetEnvironmentVariable("SCULPT_WEB_BASE") ?? Offline);
        Console.SetOut(Log);
        ResetStatics();
        Player = Commands.Start();
    }

    /// <summary>Runs player commands and returns what they printed.</summary>
    public string Run(params string[] lines)
    {
        int start = Log.GetStringBuilder().Length;
        foreach (string line in lines) Player.Run(line);
        return Log.ToString().Substring(start);
    }

    /// <summary>Runs frames in real time until done, for work the scripts do on a thread of their own.</summary>
    public void Until(Func<bool> done)
    {
        for (int i = 0; i < 200 && !done(); i++)
        {
            System.Threading.Thread.Sleep(20);
            Player.Frames(1);
        }
    }

    public static T Get<T>() where T : UnityEngine.Object
    {
        return Resources.FindObjectsOfTypeAll<T>()[0];
    }

    /// <summary>The app's own folder under a data root, as FileManager.getDefaultPath gives (and makes) it.</summary>
    public static string FolderOf(string dataRoot)
    {
        Environment.SetEnvironmentVariable("SCULPT_DATA_ROOT", dataRoot);
        return FileManager.getDefaultPath().TrimEnd('/');
    }

    /// <summary>The file of project NAME in the app's Projects folder, with the app's project extension (Save_Load).</summary>
    public string Project(string name)
    {
        return Folder + "/Projects/" + name + typeof(Save_Load).GetField("saveExtension", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Get<Save_Load>());
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Assert.True(AllowExceptions || EngineHost.exceptions == 0, "exceptions were printed:\n" + Log);
    }

    /// <summary>A new start of the app: every static field of the scripts gets its first value again.</summary>
    static void ResetStatics()
    {
        Assembly scripts = typeof(Manager).Assembly;
        if (firstValues == null)
        {
            firstValues = new Dictionary<FieldInfo, object>();
            foreach (Type type in scripts.GetTypes())
            {
                if (type.IsGenericTypeDefinition) continue;
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsLiteral && !f.IsInitOnly) firstValues[f] = Copy(f.GetValue(null));
                }
            }
        }
        foreach (KeyValuePair<FieldInfo, object> pair in firstValues) pair.Key.SetValue(null, Copy(pair.Value));
    }

    static object Copy(object value)
    {
        if (value is Array array) return array.Clone();
        if (value is IList list && value.GetType().IsGenericType) return Activator.CreateInstance(value.GetType(), list);
        return value;
    }
}
