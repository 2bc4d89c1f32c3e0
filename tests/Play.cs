/*
 * Builds a fresh game for each test. Every Restart puts the game assembly's writable static fields
 * back to their first values, points PlayerPrefs at a per-process save file, seeds the random
 * generator and starts a new Host. Commands are text lines sent to the Host one by one, and each
 * output line is both returned and kept in Output. The helpers find objects by path and read save,
 * profile, controller and label state from them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the program does, from a save file of the test's own, and plays commands.
public class Play
{
    /// <summary>
    /// Holds the static field values as first seen, captured once per process after every class
    /// constructor has run.
    /// </summary>
    static Dictionary<FieldInfo, object> s_initial;
    /// <summary>
    /// The process id keeps separate test runs from sharing a save file.
    /// </summary>
    static readonly string s_prefs = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId + ".txt");

    public Host Host;
    public List<string> Output = new List<string>();

    public Play(bool newSave = true)
    {
        if (newSave)
        {
            // Deleting the save makes the game start as a first run, while Play(false) keeps it.
            File.Delete(s_prefs);
        }
        Restart();
    }

    // A new start of the program: the game's statics begin afresh, as in a new process.
    public void Restart()
    {
        if (s_initial == null)
        {
            s_initial = new Dictionary<FieldInfo, object>();
            foreach (Type t in typeof(GameController).Assembly.GetTypes())
            {
                if (!t.IsGenericTypeDefinition)
                {
                    // Running the class constructor first makes the captured value the initialised
                    // one rather than the type's default.
                    RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Readonly fields and constants cannot be set back, so they are left out.
                        if (!f.IsInitOnly && !f.IsLiteral)
                        {
                            s_initial[f] = f.GetValue(null);
                        }
                    }
                }
            }
        }
        foreach (KeyValuePair<FieldInfo, object> pair in s_initial)
        {
            // Collections are replaced by new empty ones of the same type, so items added in one
            // test do not carry over. Other values are restored as captured.
            pair.Key.SetValue(null, pair.Value is ICollection ? Activator.CreateInstance(pair.Value.GetType()) : pair.Value);
        }
        PlayerPrefs.path = s_prefs;
        // A fixed seed makes random outcomes repeat from run to run.
        UnityEngine.Random.seed = 1;
        Host = new Host();
        // Output starts with the changes the new Host reports at start.
        Output = Host.Changes();
    }

    public List<string> Run(params string[] commands)
    {
        List<string> lines = new List<string>();
        foreach (string command in commands)
        {
            lines.AddRange(Host.Run(command));
        }
        Output.AddRange(lines);
        return lines;
    }

    // From a new save: the intro skipped, the Prince tip closed and the chapter title gone.
    public static Play Started()
    {
        Play play = new Play();
        // Two clicks leave the intro, OK closes the Prince tip, and the 4 s wait lets the chapter
        // title go.
        play.Run("click Cinematic", "click Cinematic", "click FtuePrince/OkButton", "wait 4");
        return play;
    }

    public static T Get<T>(string path) where T : class
    {
        // GameObject.Find skips inactive objects, so an inactive or missing path gives null and
        // this line throws.
        return GameObject.Find(path).GetComponent<T>();
    }

    public static GameSave Save { get { return Get<GameSave>("GameScripts"); } }
    public static GameSave.GameProfile Profile { get { return Save.GetProfile(); } }
    public static GameController Controller { get { return Get<GameController>("GameScripts"); } }
    public static string Text(string path) { return Get<UILabel>(path).text; }
    /// <summary>
    /// An object counts as active only if GameObject.Find, which skips inactive objects, returns
    /// it.
    /// </summary>
    public static bool Active(string path) { return GameObject.Find(path) != null; }

    public static bool Playing(string clip)
    {
        foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
        {
            if (source.isPlaying && source.clip.name == clip)
            {
                return true;
            }
        }
        return false;
    }

    public static void Money(double coins)
    {
        // Sets the coins directly in the profile, bypassing earning and the shop.
        Profile.m_currentMoney = coins;
    }
}
