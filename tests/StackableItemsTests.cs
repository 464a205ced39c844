/*
 * Tests drive the mod as the host does: each test sets the two PlayerPrefs settings, may load
 * items and the mod, runs frames of game time, and checks item sizes or the console text captured
 * in a StringWriter. The constructor resets three private statics of StackableItemsBoot by
 * reflection so that one test's run does not carry into the next. Dispose destroys the mod's
 * GameObject, which sends OnDisable and takes its components out of the frame loop, then restores
 * the real console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ItemStatsSystem;
using StackableItems;
using UnityEngine;
using Xunit;

// The tests share the engine's one frame loop and the mod's statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is one launch of the game: the host's item file and loader, the mod's statics reset.
/// </summary>
public class StackableItemsTests : IDisposable
{
    private readonly StringWriter output = new StringWriter();
    /// <summary>
    /// Kept so Dispose can put the process console back after this test's capture.
    /// </summary>
    private readonly TextWriter console = Console.Out;
    private GameObject mod;

    public StackableItemsTests()
    {
        // Redirecting first means the asserts see only this test's output; Debug.LogError writes
        // to standard error, so errors from messages are not captured here.
        Console.SetOut(output);
        const BindingFlags bf = BindingFlags.NonPublic | BindingFlags.Static;
        // If a field were renamed, GetField would give null and the call would throw, failing
        // every test at construction.
        typeof(StackableItemsBoot).GetField("applied", bf).SetValue(null, false);
        typeof(StackableItemsBoot).GetField("passesRun", bf).SetValue(null, 0);
        ((HashSet<int>)typeof(StackableItemsBoot).GetField("processedTypeIds", bf).GetValue(null)).Clear();
    }

    public void Dispose()
    {
        // Skipped when a test already destroyed the mod itself and cleared the field.
        if (mod != null) UnityEngine.Object.Destroy(mod);
        Console.SetOut(console);
    }

    private static void Settings(int safeMode, int multiplier)
    {
        PlayerPrefs.SetInt("StackableItems.SafeMode", safeMode);
        PlayerPrefs.SetInt("StackableItems.Multiplier", multiplier);
    }

    /// <summary>
    /// The sizes come in items.txt's line order, which is the order of the expected arrays.
    /// </summary>
    private static int[] Sizes(ItemAssetsCollection items) => items.entries.Select(e => e.item.MaxStackCount).ToArray();

    [Theory]
    [InlineData(typeof(StackableItems.ModBehaviour))]
    [InlineData(typeof(Mod))]
    public void EnablingStartsTheBootstrapAndDisablingDestroysIt(Type type)
    {
        // These are the values the log line must show as "ON (default)" and "2x".
        Settings(1, 2);
        mod = new GameObject("StackableItems");
        mod.AddComponent(type);
        // 0.1 s is five frames of 0.02 s, which covers Awake, OnEnable, Start and the first
        // Updates.
        FrameLoop.Run(0.1);
        Assert.Contains("[Stackable Items] ModBehaviour enabled", output.ToString());
        Assert.Contains("[Stackable Items] Safe Mode: ON (default), Multiplier: 2x", output.ToString());

        UnityEngine.Object.Destroy(mod);
        mod = null;
        Assert.EndsWith("[Stackable Items] ModBehaviour disabled" + Environment.NewLine, output.ToString());
        // Destroy has already sent OnDisable, so the disabled line must be the last output at this
        // point.
        var mark = output.ToString().Length;
        FrameLoop.Run(12);
        // Once the component is out of the live list, Send returns early, so over 600 more frames
        // neither Update nor any Invoke still due may print anything.
        Assert.Empty(output.ToString().Substring(mark));
    }

    // Items: ammo 30, resource 1, vest, rifle, key, machete, type 1045 (4), melee injection 3,
    // weapon parts 1, totem 2, graphics card 2, red dot sight 1.
    [Theory]
    [InlineData(1, 2, new[] { 60, 5, 1, 1, 1, 1, 1, 6, 5, 4, 4, 5 })]
    [InlineData(0, 6, new[] { 180, 15, 1, 1, 1, 1, 1, 18, 15, 1, 1, 1 })]
    public void StackPassFollowsTheRules(int safeMode, int multiplier, int[] expected)
    {
        // Ammo's 30 becomes 60 at 2x and 180 at 6x; the items at 1 in both rows keep 1.
        Settings(safeMode, multiplier);
        var items = Host.LoadItems("items.txt");
        mod = Host.LoadMod(AppContext.BaseDirectory);
        // 12 s is 600 frames, so every Invoke due within that time has run before the sizes are
        // read.
        FrameLoop.Run(12);
        Assert.Equal(expected, Sizes(items));
    }

    [Fact]
    public void LaterPassAppliesOnceWhenTheDatabaseIsLate()
    {
        Settings(1, 2);
        var items = Host.LoadItems("items.txt");
        // LoadItems set the singleton; clearing it leaves the mod no database while the test keeps
        // the list for its asserts.
        ItemAssetsCollection.Instance = null;
        mod = Host.LoadMod(AppContext.BaseDirectory);
        // 100 frames, enough for an early pass to find no database and log that.
        FrameLoop.Run(2);
        Assert.Contains("[Stackable Items] Collection singleton not ready.", output.ToString());
        // Entry 0 is the ammo, still at its file size of 30.
        Assert.Equal(30, items.entries[0].item.MaxStackCount);

        ItemAssetsCollection.Instance = items;
        FrameLoop.Run(10);
        // The result matches the 2x safe row of the other test, and the skip line shows a later
        // pass changed nothing more.
        Assert.Equal(new[] { 60, 5, 1, 1, 1, 1, 1, 6, 5, 4, 4, 5 }, Sizes(items));
        Assert.Contains("[Stackable Items] Pass 2/3 complete.", output.ToString());
        Assert.Contains("[Stackable Items] Already applied; skipping.", output.ToString());
    }

    [Fact]
    public void F9WindowSavesSafeModeAndMultiplier()
    {
        Settings(1, 2);
        mod = Host.LoadMod(AppContext.BaseDirectory);
        // Press is read by the next frame only, so one Step gives exactly one frame in which
        // GetKeyDown(F9) is true.
        FrameLoop.Press(KeyCode.F9);
        FrameLoop.Run(FrameLoop.Step);
        Assert.Contains("== Stackable Items – Settings ==", output.ToString());

        // A button takes the click when its text starts with the given text, so "OFF" matches the
        // OFF button; the first frame uses the click and clears it.
        FrameLoop.Click("OFF");
        FrameLoop.Run(0.1);
        // "6" matches the button labelled 6× and no other multiplier button.
        FrameLoop.Click("6");
        FrameLoop.Run(0.1);
        Assert.Equal(0, PlayerPrefs.GetInt("StackableItems.SafeMode", 1));
        Assert.Equal(6, PlayerPrefs.GetInt("StackableItems.Multiplier", 2));
        // A horizontal row is drawn as one line, its buttons joined by two spaces; the loop prints
        // the frame's text only when it differs from the last one.
        Assert.Contains("[ON]  [OFF ✓]" + Environment.NewLine, output.ToString());
        Assert.Contains("[2×]  [4×]  [6× ✓]" + Environment.NewLine, output.ToString());

        FrameLoop.Press(KeyCode.F9);
        FrameLoop.Run(FrameLoop.Step);
        // With the window closed the frame text is empty, which the loop prints as "(window
        // closed)".
        Assert.EndsWith("(window closed)" + Environment.NewLine, output.ToString());
    }
}
