/*
 * Drives the game from the console. Scenes.Register supplies the scene builders, and the scene
 * named by the first argument (or "title") is booted. Each typed line then goes to Command until
 * the input ends, "quit" is typed or a script asks to quit. Command turns a line into Engine input
 * calls and frames of a fixed 1/60 second. A line it cannot read throws, and Main answers with the
 * list of commands. Since nothing is drawn, PrintScreen writes the active objects, the HUD and the
 * road ahead as text.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Does the engine's part for a player on the console: loads a scene, then reads commands, one a
/// line, until quit or the end of input, and prints the screen after each run.
/// </summary>
public static class Program
{
    /// <summary>
    /// Each frame lasts 1/60 second, so "run 2" is Math.Round(2 / (1/60)) = 120 frames.
    /// </summary>
    const float FrameLength = 1f / 60f;

    public static void Main(string[] args)
    {
        // Set before Register and Boot, because the game scene's builder copies it into the
        // rider's isMobile while it runs.
        Scenes.Mobile = args.Contains("mobile");
        Scenes.Register();
        Engine.Boot(args.Length > 0 ? args[0] : "title");
        string line;
        // QuitRequested is checked before reading, so a quit asked for during the last command
        // ends the loop at once. ReadLine gives null at the end of input.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            try
            {
                Command(line);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                // Reached for an unknown command word, a key name Enum.Parse rejects, text that is
                // not a number, a missing word, or a GUI element Centre cannot find. Any other
                // exception is not caught and ends the program.
                Console.WriteLine("? " + line + " (commands: hold KEY..., release KEY..., press KEY, click NAME, click X Y, point NAME, point X Y, touch X Y, untouch, focus on|off, run SECONDS, screen, quit)");
            }
        }
    }

    /// <summary>Carries out one typed line; a blank line or one starting with # does nothing.</summary>
    public static void Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A blank line would leave words empty, so it maps to "#" before words[0] is read.
        switch (words.Length == 0 || words[0].StartsWith("#") ? "#" : words[0])
        {
            case "#":
                break;
            case "hold":
            case "release":
                // "hold left up" holds both keys at once. With no key after the word, nothing
                // happens and no frame runs.
                foreach (string key in words.Skip(1))
                {
                    Engine.Hold(Key(key), words[0] == "hold");
                }
                break;
            case "press":
                // The key is down for one frame and up for the next, so a script sees its going
                // down and coming up in separate frames.
                Engine.Hold(Key(words[1]), true);
                Engine.Frame(FrameLength);
                Engine.Hold(Key(words[1]), false);
                Engine.Frame(FrameLength);
                break;
            case "click":
            case "point":
                // Three words are pixel coordinates. Otherwise the second word names a GUI
                // element, and Centre finds its centre.
                Vector2 at = words.Length == 3 ? new Vector2(Number(words[1]), Number(words[2])) : Centre(words[1]);
                Engine.Mouse(at.x, at.y, words[0] == "click");
                // Only click presses the button, while point just moves the pointer; one frame
                // runs so the scripts see either.
                Engine.Frame(FrameLength);
                break;
            case "touch":
                // No frame runs here, so the scripts see the touch on the next run, press, click
                // or point.
                Engine.Touch(Number(words[1]), Number(words[2]));
                break;
            case "untouch":
                Engine.Untouch();
                break;
            case "focus":
                Engine.Focus(words[1] == "on");
                break;
            case "run":
                // Seconds round to whole frames, so "run 0.5" gives 30. The loop stops early once
                // a script asks to quit, and the screen is printed either way.
                int frames = (int)Math.Round(Number(words[1]) / FrameLength);
                for (int i = 0; i < frames && !Engine.QuitRequested; i++)
                {
                    Engine.Frame(FrameLength);
                }
                PrintScreen();
                break;
            case "screen":
                PrintScreen();
                break;
            default:
                throw new FormatException();
        }
    }

    /// <summary>
    /// Case is ignored, so "space" gives KeyCode.Space.
    /// </summary>
    static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>The centre, in pixels, of the active GUI element of that name.</summary>
    static Vector2 Centre(string name)
    {
        // Takes the first match in creation order among active objects with a GUITexture,
        // comparing names without case.
        GameObject g = Engine.Objects.FirstOrDefault(o => o.active && o.GetComponent(typeof(GUITexture)) && string.Equals(o.name, name, StringComparison.OrdinalIgnoreCase));
        if (!g)
        {
            throw new ArgumentException(name);
        }
        Rect inset = ((GUITexture)g.GetComponent(typeof(GUITexture))).pixelInset;
        Vector3 at = g.transform.position;
        // The position is a fraction of the screen and the inset is in pixels. At x 0.5 on a
        // screen 800 wide, an inset of (-10, -10, 20, 20) gives 400 - 10 + 20 / 2 = 400.
        return new Vector2(at.x * Screen.width + inset.x + inset.width / 2f, at.y * Screen.height + inset.y + inset.height / 2f);
    }

    /// <summary>
    /// Every active GUIText, the visible buttons (the lit one marked *), gauges and other images, a
    /// status line with the scene, the time scale, the rider and the rivals, and in the race what lies
    /// on the road within 100 ahead of the rider.
    /// </summary>
    static void PrintScreen()
    {
        GameObject[] shown = Engine.Objects.Where(o => o.active).ToArray();
        foreach (GameObject g in shown)
        {
            GUIText text = (GUIText)g.GetComponent(typeof(GUIText));
            if (text)
            {
                Console.WriteLine("  " + g.name + ": " + text.text.Replace("\n", " | "));
            }
        }
        // A button counts as locked while its texture is its disabledImg, and as lit when its
        // alpha is exactly 1.
        Console.WriteLine("  buttons: " + string.Join(" ", shown.Select(g => (Button)g.GetComponent(typeof(Button))).Where(b => b)
            .Select(b => b.name + (b.guiTexture.texture == b.disabledImg ? "(locked)" : "") + (b.guiTexture.color.a == 1f ? "*" : ""))));
        GameObject[] images = shown.Where(g => g.GetComponent(typeof(GUITexture)) && !g.GetComponent(typeof(Button))).ToArray();
        // Each image named turboBar is printed under its parent's name, with its inset width as
        // the gauge's fill.
        Console.WriteLine("  gauges: " + string.Join(" ", images.Where(g => g.name == "turboBar")
            .Select(g => g.transform.parent.name + "=" + ((GUITexture)g.GetComponent(typeof(GUITexture))).pixelInset.width)));
        Console.WriteLine("  images: " + string.Join(" ", images.Where(g => g.name != "turboBar").Select(g => g.name)));
        string status = "  [" + Engine.Scene + "] time scale " + Time.timeScale;
        // There is no object named Player outside the race, so there the rider's part of the
        // status and the road line are left out.
        GameObject rider = GameObject.Find("Player");
        if (rider)
        {
            status += " | rider at " + rider.transform.position + " speed " + rider.rigidbody.velocity.magnitude.ToString("0.0");
        }
        GameObject icon = GameObject.Find("icon");
        if (icon)
        {
            status += " | progress " + icon.transform.position.y.ToString("0.00");
        }
        GameObject[] rivals = GameObject.FindGameObjectsWithTag("Rival");
        if (rivals.Length > 0)
        {
            status += " | rivals z " + string.Join(" ", rivals.Select(r => r.transform.position.z.ToString("0.0")));
        }
        Console.WriteLine(status);
        if (rider)
        {
            float z = rider.transform.position.z;
            // Lists cars and grindables by tag, Hitable objects and the bonus. Only those from the
            // rider's z to 100 ahead and lower than y 100 count, nearest first.
            Console.WriteLine("  road: " + string.Join(" ", shown
                .Where(g => g.tag == "car" || g.tag == "grindable" || g.GetComponent(typeof(Hitable)) || g.name == "bonus")
                .Where(g => g.transform.position.z >= z && g.transform.position.z <= z + 100f && g.transform.position.y < 100f)
                .OrderBy(g => g.transform.position.z)
                .Select(g => (g.name == "bonus" ? Bonus(g) : g.name) + " (" + g.transform.position.x.ToString("0.0") + ", " + g.transform.position.z.ToString("0.0") + ")")));
        }
    }

    /// <summary>The bonus, the power-up that it shows and its height.</summary>
    static string Bonus(GameObject bonus) => "bonus " + string.Join(" ", Enumerable.Range(0, bonus.transform.childCount)
        .Select(bonus.transform.GetChild).Where(c => c.gameObject.active).Select(c => c.name)) + " y " + bonus.transform.position.y.ToString("0.0");
}
