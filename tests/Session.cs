using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A run of the game as a player starts it: the example's scenes and typed commands, and what the
/// scripts leave in the scene.
/// </summary>
public abstract class Session
{
    protected readonly StringWriter output = new StringWriter();

    static Session()
    {
        Scenes.Register();
    }

    /// <summary>Starts the game afresh on a scene, with the saved prefs that a test gives.</summary>
    protected void Boot(string scene, string flags = "", int level = 1, int seed = 1, params (string key, int value)[] prefs)
    {
        Scenes.Mobile = flags.Contains("mobile");
        UnityEngine.Random.seed = seed;
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("levelSelect", level);
        foreach ((string key, int value) in prefs)
        {
            PlayerPrefs.SetInt(key, value);
        }
        Engine.Out = output;
        Console.SetOut(output);
        Engine.Boot(scene);
    }

    /// <summary>The game scene, started with the pause panel's continue.</summary>
    protected void Race(string flags = "", int level = 1, int seed = 1, params (string key, int value)[] prefs)
    {
        Boot("game", flags, level, seed, prefs);
        Play("run 0.1", "click continue");
    }

    protected static void Play(params string[] lines)
    {
        foreach (string line in lines)
        {
            Program.Command(line);
        }
    }

    /// <summary>A scene object by name, active or not.</summary>
    protected static GameObject Named(string name) => Engine.Objects.First(g => g.name == name);

    protected static GameObject Rider => GameObject.Find("Player");

    protected static Player Player => Rider.GetComponent<Player>();

    protected static GUIControl Hud => GameObject.Find("HUD").GetComponent<GUIControl>();

    protected static GameObject Hudpart(string path) => GameObject.Find("HUD").transform.FindChild(path).gameObject;

    protected static string Text(string path) => Hudpart(path).GetComponent<GUIText>().text;

    protected static SubLevelPool Pool => Camera.main.GetComponent<SubLevelPool>();

    /// <summary>Puts the pool's piece of that name at z, 0.01 lower, and shows it, as a trigger ahead does.</summary>
    protected static SubLevel Place(string name, float z)
    {
        SubLevel piece = Pool.SubLevels.First(p => p.name.StartsWith(name));
        piece.transform.position = new Vector3(0f, -0.01f, z);
        piece.gameObject.SetActive(true);
        return piece;
    }

    /// <summary>A grindable trigger, 4 units on a side, round a racer.</summary>
    protected static void GrindTrigger(GameObject racer)
    {
        GameObject zone = new GameObject("Grind Trigger");
        zone.tag = "grindable";
        zone.transform.position = At(racer);
        BoxCollider box = zone.AddComponent<BoxCollider>();
        box.size = Vector3.one * 4f;
        box.isTrigger = true;
    }

    protected static void Put(GameObject g, float x, float y, float z) => g.transform.position = new Vector3(x, y, z);

    protected static Vector3 At(GameObject g) => g.transform.position;

    protected static int Count(string tag) => GameObject.FindGameObjectsWithTag(tag).Length;
}
