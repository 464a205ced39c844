// The game's part and no more: fills the item database from a file, loads the mod as the game does,
// runs frames and feeds keys and clicks from standard input, then disables the mod and prints the items.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using ItemStatsSystem;
using UnityEngine;

public static class Host
{
    public static void Main(string[] args)
    {
        var items = args.Length > 0 ? LoadItems(args[0]) : new ItemAssetsCollection();
        var mod = LoadMod(AppContext.BaseDirectory);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var command = line.Split(' ', 2);
            var argument = command.Length == 2 ? command[1] : null;
            if (command[0] == "wait" && double.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
                FrameLoop.Run(seconds);
            else if (command[0] == "press" && Enum.TryParse<KeyCode>(argument, out var key))
                FrameLoop.Press(key);
            else if (command[0] == "click" && argument != null)
                FrameLoop.Click(argument);
            else
                Console.WriteLine($"Unknown command: {line}");
        }

        UnityEngine.Object.Destroy(mod);
        foreach (var entry in items.entries)
            Console.WriteLine($"{entry.typeID,6}  {entry.item.DisplayName,-24} {entry.item.MaxStackCount}");
    }

    /// <summary>
    /// Reads one item a line, typeID;name;category;maxStack;maxDurability, into the database's instance.
    /// </summary>
    public static ItemAssetsCollection LoadItems(string path)
    {
        var collection = new ItemAssetsCollection();
        foreach (var fields in File.ReadLines(path).Where(l => l.Trim().Length > 0).Select(l => l.Split(';')))
        {
            collection.entries.Add(new ItemEntry
            {
                typeID = int.Parse(fields[0]),
                item = new Item
                {
                    DisplayName = fields[1],
                    Category = fields[2],
                    MaxStackCount = int.Parse(fields[3]),
                    MaxDurability = float.Parse(fields[4], CultureInfo.InvariantCulture)
                }
            });
        }
        ItemAssetsCollection.Instance = collection;
        return collection;
    }

    /// <summary>
    /// Loads the mod named in the folder's info.ini and adds its ModBehaviour to a new GameObject.
    /// </summary>
    public static GameObject LoadMod(string folder)
    {
        var name = File.ReadLines(Path.Combine(folder, "info.ini"))
            .Select(l => l.Split('=', 2))
            .First(kv => kv[0].Trim() == "name")[1].Trim();
        var assembly = Assembly.LoadFrom(Path.Combine(folder, name + ".dll"));
        var mod = new GameObject(name);
        mod.AddComponent(assembly.GetType(name + ".ModBehaviour", true));
        return mod;
    }
}
