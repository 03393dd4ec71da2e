// Stand-in for the game's classes that the plug-in reads: world, profile, scene, keys, language, console and map.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

public class World
{
    public string m_seedName;
}

public static class ZNet
{
    public static World World;
}

public class Game
{
    public static Game instance;
    private readonly PlayerProfile m_playerProfile = new();

    public PlayerProfile GetPlayerProfile() => m_playerProfile;
}

public class PlayerProfile
{
    public List<PlayerStats> m_playerStats = new();

    public class PlayerStats
    {
        public List<Dictionary<string, float>> m_enemyStats = new();
    }
}

public class ZNetScene
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new();
}

public class Character : MonoBehaviour
{
    public string m_name;
    public string m_defeatSetGlobalKey;
}

public class ZoneSystem
{
    public static ZoneSystem instance;
    public HashSet<string> m_globalKeys = new();

    public bool GetGlobalKey(string name) => m_globalKeys.Contains(name);
}

public class Player
{
    public static Player m_localPlayer;
    public HashSet<string> m_uniques = new();

    public bool HaveUniqueKey(string name) => m_uniques.Contains(name);
}

public class Localization
{
    public static Localization instance { get; } = new();
    public Dictionary<string, string> m_translations = new();

    // Each $token with a translation is replaced by it; others stay as they are.
    public string Localize(string text) => Regex.Replace(text, @"\$(\w+)",
        match => m_translations.TryGetValue(match.Groups[1].Value, out string word) ? word : match.Value);
}

public class Terminal
{
    public static readonly Dictionary<string, ConsoleEvent> commands = new();

    public delegate void ConsoleEvent(ConsoleEventArgs args);

    public void AddString(string text) => Console.WriteLine(text);

    // Runs a typed line by its first word; false when no command has that name.
    public bool TryRunCommand(string line)
    {
        string[] words = line.Trim().Split(' ');

        if (!commands.TryGetValue(words[0], out ConsoleEvent action))
        {
            return false;
        }

        action(new ConsoleEventArgs { Context = this });

        return true;
    }

    public class ConsoleCommand
    {
        public ConsoleCommand(string command, string description, ConsoleEvent action) => commands[command] = action;
    }

    public class ConsoleEventArgs
    {
        public Terminal Context;
    }
}

public class Minimap : MonoBehaviour
{
    public GameObject m_largeRoot;
    public TMP_Text m_biomeNameLarge;

    // The big map as the game's prefab lays it out: hidden, with a 40-unit biome name label.
    private void Awake()
    {
        m_largeRoot = new GameObject("large");
        m_largeRoot.transform.parent = transform;
        m_largeRoot.SetActive(false);

        GameObject biome = new("biome");
        RectTransform rect = biome.AddComponent<RectTransform>();
        rect.parent = m_largeRoot.transform;
        rect.anchoredPosition = new Vector2(0f, -40f);
        rect.rect = new Rect { height = 40f };
        biome.AddComponent<Animator>();
        m_biomeNameLarge = biome.AddComponent<TMP_Text>();
        m_biomeNameLarge.fontSize = 40f;
        m_biomeNameLarge.text = "Meadows";
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}
