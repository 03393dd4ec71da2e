/*
 * Tests the WorldSeed plug-in against the stubbed game and engine. The constructor rebuilds the
 * static game state before each test: it captures the console, empties the command table and
 * clipboard, seeds the world HelloWorld, and creates a fresh profile, scene, zone system and
 * player. Load writes a settings file and adds the plug-in. The tests then drive it through
 * console commands, minimap messages and the Unlocked property. Dispose destroys the plug-in,
 * which also removes its Harmony patches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using HarmonyLib;
using Prirotra.Shared;
using TMPro;
using UnityEngine;
using WorldSeed;
using Xunit;

// One class, so that tests sharing the plug-in's, the console's and Harmony's static state never run in parallel.
public class WorldSeedTests : IDisposable
{
    /// <summary>
    /// Receives everything written to the console, so Run can return a command's reply and log
    /// lines can be checked.
    /// </summary>
    private readonly StringWriter _output = new();
    /// <summary>
    /// The same dictionary instance is placed in the profile's enemy stats, so a kill written here
    /// later, keyed by the boss's name token such as $enemy_eikthyr, is what the plug-in reads.
    /// </summary>
    private readonly Dictionary<string, float> _kills = new();
    private WorldSeedPlugin _plugin;
    private Minimap _minimap;

    public WorldSeedTests()
    {
        Console.SetOut(_output);
        Terminal.commands.Clear();
        GUIUtility.systemCopyBuffer = "";
        Time.time += 10f;
        ZNet.World = new World { m_seedName = "HelloWorld" };
        Game.instance = new Game();
        Game.instance.GetPlayerProfile().m_playerStats.Add(new PlayerProfile.PlayerStats { m_enemyStats = { _kills } });
        ZNetScene.instance = new ZNetScene();
        ZoneSystem.instance = new ZoneSystem();
        Player.m_localPlayer = new Player();
        // Lets $enemy_eikthyr localize to Eikthyr, the name the locked seed message uses.
        Localization.instance.m_translations["enemy_eikthyr"] = "Eikthyr";
    }

    public void Dispose() => UnityEngine.Object.Destroy(_plugin);

    /// <summary>
    /// Example: Load("RequiredBoss = Eikthyr") writes a file whose one section is 1 - General, and
    /// the new plug-in then binds RequiredBoss to Boss.Eikthyr; with no settings every entry keeps
    /// its default.
    /// </summary>
    private void Load(string settings = "")
    {
        Directory.CreateDirectory("BepInEx/config");
        File.WriteAllText("BepInEx/config/com.prirotra.worldseed.cfg", "[1 - General]\n" + settings);
        _plugin = new GameObject("BepInEx_Manager").AddComponent<WorldSeedPlugin>();
    }

    private string Run(string line)
    {
        // Clearing first keeps only this command's output, and the assert fails the test if the
        // command is not registered.
        _output.GetStringBuilder().Clear();
        Assert.True(new Terminal().TryRunCommand(line));

        return _output.ToString().Trim();
    }

    // The big map started and shown; returns the seed label.
    private TMP_Text ShowMap()
    {
        // AddComponent runs Awake, which builds the hidden large map and its biome label; Start
        // has to be sent explicitly, and the plug-in's patch on it adds the WorldSeedLabel child
        // that Find looks up.
        _minimap = new GameObject("Minimap").AddComponent<Minimap>();
        _minimap.gameObject.SendMessage("Start");
        _minimap.m_largeRoot.SetActive(true);

        return _minimap.m_largeRoot.transform.Find("WorldSeedLabel").gameObject.GetComponent<TMP_Text>();
    }

    private void AddPrefab(string name, string key)
    {
        Character character = new GameObject(name).AddComponent<Character>();
        character.m_name = name;
        character.m_defeatSetGlobalKey = key;
        ZNetScene.instance.m_prefabs.Add(character.gameObject);
    }

    private static void OtherPatch()
    {
    }

    [Fact]
    public void LoadRegistersSeedAndPatchesMinimapAndUnloadRemovesOnlyItsOwnPatches()
    {
        // A patch under another owner on the same class shows that unloading removes only the
        // plug-in's patches; it is removed at the end because Harmony's patch state is
        // process-wide.
        Harmony other = new("other");
        other.Patch(AccessTools.Method(typeof(Minimap), "Update"), postfix: new HarmonyMethod(typeof(WorldSeedTests), nameof(OtherPatch)));
        Load();

        Assert.True(Terminal.commands.ContainsKey("seed"));
        Assert.Contains(WorldSeedPlugin.ModGuid, Harmony.GetPatchInfo(AccessTools.Method(typeof(Minimap), "Start")).Owners);

        UnityEngine.Object.Destroy(_plugin);

        Assert.False(Harmony.HasAnyPatches(WorldSeedPlugin.ModGuid));
        Assert.True(Harmony.HasAnyPatches("other"));
        other.UnpatchSelf();
    }

    [Fact]
    public void SettingsFileWinsOverDefaults()
    {
        Load();
        Assert.True(WorldSeedPlugin.ShowOnMap.Value);
        Assert.Equal(Boss.None, WorldSeedPlugin.RequiredBoss.Value);

        Load("ShowOnMap = false\nRequiredBoss = Eikthyr");
        Assert.False(WorldSeedPlugin.ShowOnMap.Value);
        Assert.Equal(Boss.Eikthyr, WorldSeedPlugin.RequiredBoss.Value);
    }

    [Fact]
    public void SeedCommandCopiesOnlyOnceUnlocked()
    {
        Load("RequiredBoss = Eikthyr");
        Assert.Equal("WorldSeed: Defeat Eikthyr to learn the seed of this world.", Run("seed"));
        Assert.Equal("", GUIUtility.systemCopyBuffer);

        // One recorded kill of the boss token is enough to unlock.
        _kills["$enemy_eikthyr"] = 1f;
        Assert.Equal("WorldSeed: the seed of this world is HelloWorld (copied to the clipboard).", Run("seed"));
        Assert.Equal("HelloWorld", GUIUtility.systemCopyBuffer);
    }

    [Fact]
    public void SeedCommandWithoutWorldOrConsole()
    {
        Load();
        ZNet.World = null;
        Assert.Equal("WorldSeed: load into a world first.", Run("seed"));

        ZNet.World = new World { m_seedName = "" };
        Assert.Equal("WorldSeed: load into a world first.", Run("seed"));

        // With no console in the context, the reply goes to the plug-in's log instead, in the
        // logger's Info format.
        Terminal.commands["seed"](new Terminal.ConsoleEventArgs());
        Assert.EndsWith("[Info   :WorldSeed] WorldSeed: load into a world first.", _output.ToString().Trim());
    }

    [Fact]
    public void MapLabelShowsSeedUnderBiomeLabel()
    {
        Load();
        TMP_Text label = ShowMap();
        RectTransform biome = (RectTransform)_minimap.m_biomeNameLarge.transform;

        Assert.Equal("", label.text);
        Assert.Null(label.gameObject.GetComponent<Animator>());
        // The biome label sits at (0, -40), so the seed label is expected at (0, -70), 30 units
        // lower.
        Assert.Equal(biome.anchoredPosition - new Vector2(0f, 30f), ((RectTransform)label.transform).anchoredPosition);
        Assert.Equal(22f, label.fontSize);

        _minimap.gameObject.SendMessage("Update");
        Assert.Equal("Seed: HelloWorld", label.text);
    }

    [Fact]
    public void MapLabelRefreshesOnceASecondAndAtOnceWhenShownAgain()
    {
        Load();
        TMP_Text label = ShowMap();
        _minimap.gameObject.SendMessage("Update");

        // Locking the seed and then moving time on by half a second leaves the text as it was,
        // because the label refreshes at most once a second.
        WorldSeedPlugin.RequiredBoss.Value = Boss.Eikthyr;
        Time.time += 0.5f;
        _minimap.gameObject.SendMessage("Update");
        Assert.Equal("Seed: HelloWorld", label.text);

        _minimap.m_largeRoot.SetActive(false);
        _minimap.gameObject.SendMessage("Update");
        // Showing the map again refreshes it at once, although less than a second has passed, and
        // now shows the locked text.
        _minimap.m_largeRoot.SetActive(true);
        _minimap.gameObject.SendMessage("Update");
        Assert.Equal("Seed: ???", label.text);

        WorldSeedPlugin.ShowOnMap.Value = false;
        Time.time += 1f;
        _minimap.gameObject.SendMessage("Update");
        Assert.Equal("", label.text);
    }

    [Fact]
    public void LockRules()
    {
        Load("RequiredBoss = Eikthyr");
        // A prefab with an empty defeat key does not unlock, even though an empty global key is
        // set.
        AddPrefab("$enemy_eikthyr", "");
        ZoneSystem.instance.m_globalKeys.Add("");
        Assert.False(WorldSeedPlugin.Unlocked);

        ZNetScene.instance = new ZNetScene();
        AddPrefab("$enemy_eikthyr", "defeated_eikthyr");
        Player.m_localPlayer.m_uniques.Add("defeated_eikthyr");
        Assert.True(WorldSeedPlugin.Unlocked);

        _kills["$enemy_eikthyr"] = 1f;
        // With no game and no scene, neither the kill count nor the boss's defeat key can be read,
        // so the unique key no longer unlocks.
        Game.instance = null;
        ZNetScene.instance = null;
        Assert.False(WorldSeedPlugin.Unlocked);

        WorldSeedPlugin.RequiredBoss.Value = Boss.None;
        Assert.True(WorldSeedPlugin.Unlocked);
    }

    [Fact]
    public void GlobalDefeatKeyOfTheCurrentSceneUnlocks()
    {
        Load("RequiredBoss = Eikthyr");
        AddPrefab("$enemy_eikthyr", "old_key");
        Assert.False(WorldSeedPlugin.Unlocked);

        ZoneSystem.instance.m_globalKeys.Add("old_key");
        Assert.True(WorldSeedPlugin.Unlocked);

        // A new scene's table replaces the old one.
        ZNetScene.instance = new ZNetScene();
        AddPrefab("$enemy_eikthyr", "new_key");
        // old_key is still set, but the current scene no longer links the boss to it.
        Assert.False(WorldSeedPlugin.Unlocked);
    }
}
