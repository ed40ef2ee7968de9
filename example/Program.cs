/*
 * Configures a save folder and a co-op mode (host, join or single player) from the command line,
 * builds the market scene or the menu, and starts it. It then reads console commands one line at a
 * time. After each command that can change the game, PrintChanges compares every active UI text
 * and image with the `shown` baseline and prints only what is new, changed or gone. The variable
 * `contact` holds the object the player is touching, so that `go` and `leave` can end that touch
 * before making another.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// The host program: builds the scene as the Unity player would load it, starts it, then plays the player's
// typed commands, a command a line, printing what each shows.
public static class Program
{
    /// <summary>
    /// Holds the screen as last printed. PrintChanges diffs against it and then replaces it.
    /// </summary>
    private static readonly Dictionary<Component, string> shown = new Dictionary<Component, string>();

    public static int Main(string[] args)
    {
        List<string> options = args.ToList();
        // Option returns null when the flag is absent or has too few words after it, so the save
        // folder falls back to ./save.
        string saveDir = Option(options, "--save-dir", 1)?[0] ?? Path.Combine(Directory.GetCurrentDirectory(), "save");
        Directory.CreateDirectory(saveDir);
        // Set before the scene is built, so any loading or saving the scene does uses this folder.
        Application.persistentDataPath = saveDir;

        string[] host = Option(options, "--host", 1);
        string[] join = Option(options, "--join", 2);
        // If both --host and --join are given, --host wins.
        if (host != null)
        {
            CoopLanConnectionSettings.SetHost(int.Parse(host[0]));
        }
        else if (join != null)
        {
            CoopLanConnectionSettings.SetClient(join[0], int.Parse(join[1]));
        }
        else
        {
            CoopLanConnectionSettings.SetSinglePlayer();
        }

        if (options.Contains("--menu"))
        {
            MarketScene.BuildMenu();
        }
        else
        {
            MarketScene.Build();
        }
        Host.StartScene();
        // The baseline starts empty, so this first call prints the whole screen.
        PrintChanges();

        // The player is looked up only once. If nothing is tagged Player, `go` always answers "no
        // ... here".
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        GameObject contact = null;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }

            string argument = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "wait":
                    Host.Run(float.Parse(argument, CultureInfo.InvariantCulture));
                    break;
                case "go":
                    GameObject target = Find(argument);
                    if (target == null || player == null)
                    {
                        Console.WriteLine("no " + argument + " here");
                        break;
                    }
                    // Ends the touch on the old object before teleporting, so it gets its leave
                    // notice before the new object is touched.
                    if (contact != null)
                    {
                        Host.Untouch(player, contact);
                    }
                    player.transform.position = target.transform.position;
                    // The target is kept as the contact only when Host.Touch reports a touch.
                    contact = Host.Touch(player, target) ? target : null;
                    break;
                case "leave":
                    if (contact != null && player != null)
                    {
                        Host.Untouch(player, contact);
                    }
                    contact = null;
                    break;
                case "press":
                    Host.Press(argument);
                    break;
                case "click":
                    GameObject button = Find(argument);
                    if (button == null || !Host.Click(button))
                    {
                        Console.WriteLine("nothing to click: " + argument);
                    }
                    break;
                case "slide":
                    // `slide` needs a third word. Without it, or with no Slider on the object,
                    // nothing happens.
                    Slider slider = Find(argument)?.GetComponent<Slider>();
                    if (slider != null && words.Length > 2)
                    {
                        slider.value = float.Parse(words[2], CultureInfo.InvariantCulture);
                    }
                    break;
                case "screen":
                    Screen().ToList().ForEach(entry => Console.WriteLine(entry.Key.name + ": " + entry.Value));
                    // `continue` skips PrintChanges, so read-only commands keep the current diff
                    // baseline.
                    continue;
                case "world":
                    foreach (SpriteRenderer sprite in Object.FindObjectsOfType<SpriteRenderer>().Where(s => s.sprite != null))
                    {
                        Console.WriteLine(sprite.name + " " + sprite.transform.position + " " + sprite.sprite.name);
                    }
                    Console.WriteLine("Main Camera " + Find("Main Camera")?.transform.position);
                    continue;
                case "quit":
                    Quit();
                    return 0;
                default:
                    Console.WriteLine("commands: wait SECONDS, go NAME, leave, press NAME, click NAME[#N], slide NAME VALUE, screen, world, quit");
                    continue;
            }
            PrintChanges();
        }

        // Reaching end of input quits the same way as the `quit` command.
        Quit();
        return 0;
    }

    // Quits as the player would: OnApplicationQuit (the game saves), then the scene closes.
    private static void Quit()
    {
        Host.Quit();
        Host.Unload();
    }

    // Every active UI text and image: the object and what it shows.
    private static Dictionary<Component, string> Screen()
    {
        Dictionary<Component, string> screen = new Dictionary<Component, string>();
        foreach (TextMeshProUGUI text in Object.FindObjectsOfType<TextMeshProUGUI>())
        {
            screen[text] = text.text;
        }

        foreach (Image image in Object.FindObjectsOfType<Image>())
        {
            screen[image] = image.sprite == null ? "(no sprite)" : image.sprite.name;
        }
        return screen;
    }

    /// <summary>
    /// Prints entries that are new or whose value changed, then earlier entries that are no longer
    /// found, then makes the current screen the new baseline.
    /// </summary>
    private static void PrintChanges()
    {
        Dictionary<Component, string> screen = Screen();
        foreach (KeyValuePair<Component, string> entry in screen)
        {
            if (!shown.TryGetValue(entry.Key, out string before) || before != entry.Value)
            {
                Console.WriteLine("  " + entry.Key.name + ": " + entry.Value);
            }
        }

        // The `c != null` test drops destroyed components (Unity's null check), so they are not
        // reported as hidden.
        foreach (Component gone in shown.Keys.Where(c => c != null && !screen.ContainsKey(c)).ToList())
        {
            Console.WriteLine("  " + gone.name + " hidden");
        }

        shown.Clear();
        foreach (KeyValuePair<Component, string> entry in screen)
        {
            shown[entry.Key] = entry.Value;
        }
    }

    // NAME, or NAME#N for the N-th active object of that name.
    public static GameObject Find(string name)
    {
        string[] parts = name.Split('#');
        // "Shelf#2" gives index 1, and a plain "Shelf" gives 0. An index past the matches makes
        // ElementAtOrDefault return null.
        int index = parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0;
        return Object.FindObjectsOfType<Transform>().Where(t => t.name == parts[0]).Select(t => t.gameObject).ElementAtOrDefault(index);
    }

    private static string[] Option(List<string> options, string name, int count)
    {
        int at = options.IndexOf(name);
        return at < 0 || at + count >= options.Count ? null : options.GetRange(at + 1, count).ToArray();
    }
}
