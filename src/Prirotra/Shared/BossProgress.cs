using System.Collections.Generic;
using UnityEngine;

namespace Prirotra.Shared;

/// <summary>Which boss a mod is locking something behind.</summary>
internal enum Boss
{
    /// <summary>
    /// None stays at zero and every boss after it is an index into EnemyNames, so adding or
    /// reordering a member means changing that array in step.
    /// </summary>
    None = 0,
    Eikthyr,
    Elder,
    Bonemass,
    Moder,
    Yagluth,
    Queen,
    Fader,
    Kall,
}

/// <summary>
/// The player's overall progression: which bosses they have defeated.
/// </summary>
internal static class BossProgress
{
    // Valheim's own name for each boss. Localized by the calling game's Localization.
    private static readonly string[] EnemyNames =
    {
        null,
        "$enemy_eikthyr",
        "$enemy_gdking",
        "$enemy_bonemass",
        "$enemy_dragon",
        "$enemy_goblinking",
        "$enemy_seekerqueen",
        "$enemy_fader",
        "$enemy_frozenking_p3",
    };

    /// <summary>
    /// The localized token for a boss, for building the mod's own messages.
    /// </summary>
    internal static string EnemyName(Boss boss) => EnemyNames[(int)boss];

    /// <summary>
    /// Whether the player has defeated the boss.
    /// </summary>
    ///
    /// <remarks>
    /// Checks the kill counts in the player profile's stats for the boss's localization token.
    /// </remarks>
    /// <returns>Whether the profile has killed the boss.</returns>
    ///
    internal static bool HasKilled(string enemyName)
    {
        // With no game running there is no profile, so nothing counts as killed.
        PlayerProfile profile = Game.instance?.GetPlayerProfile();

        if (profile == null)
        {
            return false;
        }

        // Any stats entry counts; a positive kill count in just one of them is enough.
        foreach (PlayerProfile.PlayerStats stats in profile.m_playerStats)
        {
            if (stats?.m_enemyStats == null)
            {
                continue;
            }

            foreach (Dictionary<string, float> kills in stats.m_enemyStats)
            {
                // Counts are stored as floats, so a kill shows as a count above zero.
                if (kills != null && kills.TryGetValue(enemyName, out float count) && count > 0f)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private static Dictionary<string, string> s_defeatKeys;
    private static ZNetScene s_keysScene;

    /// <summary>Whether the player has defeated <paramref name="boss"/>.</summary>
    ///
    /// <remarks>
    /// A kill in the profile counts, and so does the boss's defeat key, set either as a global
    /// key of the world or as the local player's unique key. <c>Boss.None</c> never locks
    /// anything.
    /// </remarks>
    internal static bool IsDefeated(Boss boss)
    {
        // With no boss chosen nothing is locked, so the seed always shows.
        if (boss == Boss.None)
        {
            return true;
        }

        string enemyName = EnemyName(boss);

        // A kill in the profile is checked first; the world's defeat key is only looked up when
        // the profile has none.
        if (HasKilled(enemyName))
        {
            return true;
        }

        string key = DefeatKey(enemyName);

        // A boss whose prefab sets no defeat key can only be unlocked by a kill in the profile.
        if (string.IsNullOrEmpty(key))
        {
            return false;
        }

        // Either record is enough: the world's global key or the local player's own unique key.
        return (ZoneSystem.instance != null && ZoneSystem.instance.GetGlobalKey(key)) ||
            (Player.m_localPlayer != null && Player.m_localPlayer.HaveUniqueKey(key));
    }

    // The world's own record of a boss kill is its prefab's m_defeatSetGlobalKey. Built once per
    // game (the scene's prefab list only changes with the game) and remembered by the scene it
    // was built from.
    private static string DefeatKey(string enemyName)
    {
        if (ZNetScene.instance == null)
        {
            return null;
        }

        // Rebuilt when the scene instance changes, so a table from an earlier game is never
        // reused.
        if (s_defeatKeys == null || s_keysScene != ZNetScene.instance)
        {
            s_defeatKeys = new Dictionary<string, string>();
            s_keysScene = ZNetScene.instance;

            foreach (GameObject prefab in ZNetScene.instance.m_prefabs)
            {
                Character character = prefab != null ? prefab.GetComponent<Character>() : null;

                if (character != null && !string.IsNullOrEmpty(character.m_defeatSetGlobalKey))
                {
                    // Keyed by the character's m_name, the same token EnemyNames holds, so the
                    // lookup matches by token. When two prefabs share a name, the later one wins.
                    s_defeatKeys[character.m_name] = character.m_defeatSetGlobalKey;
                }
            }
        }

        s_defeatKeys.TryGetValue(enemyName, out string key);

        return key;
    }
}
