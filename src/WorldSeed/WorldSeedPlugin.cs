using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;

namespace WorldSeed;

/// <summary>
/// Shows the world's seed: on the big map and in the console.
/// </summary>
///
/// <remarks>
/// The seed is the world's <c>m_seedName</c>. It is shown under the biome name on the big map
/// and by the <c>seed</c> console command, once the configured boss has been defeated.
/// </remarks>
[BepInPlugin(ModGuid, ModName, ModVersion)]
public class WorldSeedPlugin : BaseUnityPlugin
{
    public const string ModGuid = "com.prirotra.worldseed";
    public const string ModName = "WorldSeed";
    public const string ModVersion = PluginInfo.Version;

    private Harmony _harmony;

    internal static ManualLogSource Log;
    internal static ConfigEntry<bool> ShowOnMap;
    internal static ConfigEntry<Prirotra.Shared.Boss> RequiredBoss;

    private void Awake()
    {
        Log = Logger;

        ShowOnMap = Config.Bind("1 - General", "ShowOnMap", true, "Show the seed on the big map.");
        RequiredBoss = Config.Bind("1 - General", "RequiredBoss", Prirotra.Shared.Boss.None,
            "Keep the seed secret until you have defeated this boss.");

        _harmony = new Harmony(ModGuid);
        // Patching the whole assembly picks up MapLabel through its HarmonyPatch attribute.
        _harmony.PatchAll(typeof(WorldSeedPlugin).Assembly);
        Commands.Register();
    }

    /// <summary>
    /// Undoes only this plugin's patches, found by its own Harmony id.
    /// </summary>
    private void OnDestroy() => _harmony?.UnpatchSelf();

    internal static string Seed
    {
        get
        {
            string name = ZNet.World?.m_seedName;

            // An empty seed name is treated like no world, so every caller checks for null alone.
            return string.IsNullOrEmpty(name) ? null : name;
        }
    }

    /// <summary>Whether the player has reached the lock (<see cref="RequiredBoss"/>).</summary>
    internal static bool Unlocked => Prirotra.Shared.BossProgress.IsDefeated(RequiredBoss.Value);

    /// <summary>The "defeat X" message for the lock.</summary>
    internal static string LockedText
    {
        get
        {
            // EnemyName returns null for Boss.None; this text is only used while the lock holds,
            // which None never does.
            string enemy = Localization.instance.Localize(
                Prirotra.Shared.BossProgress.EnemyName(RequiredBoss.Value));

            return "Defeat " + enemy + " to learn the seed of this world.";
        }
    }
}
