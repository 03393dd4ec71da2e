// The example host: does the loader's and the game's part around the real plug-in.
using System;
using System.Collections.Generic;
using HarmonyLib;
using TMPro;
using UnityEngine;
using WorldSeed;

// The loader: the plug-in on a GameObject; Awake reads BepInEx/config/com.prirotra.worldseed.cfg.
WorldSeedPlugin plugin = new GameObject("BepInEx_Manager").AddComponent<WorldSeedPlugin>();

// The game: the world, the profile's kills, the scene's prefabs and the keys, from NAME=VALUE arguments.
Dictionary<string, float> kills = new();
Game.instance = new Game();
Game.instance.GetPlayerProfile().m_playerStats.Add(new PlayerProfile.PlayerStats { m_enemyStats = { kills } });
ZNetScene.instance = new ZNetScene();
ZoneSystem.instance = new ZoneSystem();
Player.m_localPlayer = new Player();

foreach (string arg in args)
{
    string[] pair = arg.Split('=', 2);
    string value = pair.Length > 1 ? pair[1] : "";

    switch (pair[0])
    {
        case "seed":
            ZNet.World = new World { m_seedName = value };
            break;
        case "kill":
            kills[value] = kills.GetValueOrDefault(value) + 1f;
            break;
        case "prefab":
            string[] prefab = value.Split(':', 2);
            Character character = new GameObject(prefab[0]).AddComponent<Character>();
            character.m_name = prefab[0];
            character.m_defeatSetGlobalKey = prefab.Length > 1 ? prefab[1] : "";
            ZNetScene.instance.m_prefabs.Add(character.gameObject);
            break;
        case "globalkey":
            ZoneSystem.instance.m_globalKeys.Add(value);
            break;
        case "uniquekey":
            Player.m_localPlayer.m_uniques.Add(value);
            break;
        default:
            Console.WriteLine("Unknown argument: " + arg);
            break;
    }
}

// The game's language data for the boss tokens.
foreach (string entry in ("enemy_eikthyr=Eikthyr,enemy_gdking=The Elder,enemy_bonemass=Bonemass,enemy_dragon=Moder," +
    "enemy_goblinking=Yagluth,enemy_seekerqueen=The Queen,enemy_fader=Fader,enemy_frozenking_p3=Kall").Split(','))
{
    string[] pair = entry.Split('=');
    Localization.instance.m_translations[pair[0]] = pair[1];
}

// The big map: started, shown, and updated a second later.
Minimap minimap = new GameObject("Minimap").AddComponent<Minimap>();
minimap.gameObject.SendMessage("Start");
minimap.m_largeRoot.SetActive(true);
Time.time += 1f;
minimap.gameObject.SendMessage("Update");
Transform label = minimap.m_largeRoot.transform.Find("WorldSeedLabel");
Console.WriteLine("Map: " + label?.gameObject.GetComponent<TMP_Text>().text);

// The console: each line of standard input is a command.
Terminal console = new();

for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
{
    if (!console.TryRunCommand(line))
    {
        Console.WriteLine("Unknown command: " + line);
    }
}

Console.WriteLine("Clipboard: " + GUIUtility.systemCopyBuffer);
UnityEngine.Object.Destroy(plugin);
Console.WriteLine("Patched after unload: " + Harmony.HasAnyPatches(WorldSeedPlugin.ModGuid));
