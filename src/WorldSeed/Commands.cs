/*
 * Adds a "seed" console command whose handler reads the seed and lock state from WorldSeedPlugin
 * and copies the seed to the clipboard only once unlocked. Replies go to the calling console, or
 * to the plug-in log when there is none.
 */
using UnityEngine;

namespace WorldSeed;

/// <summary>
/// <c>seed</c> in the dev console: shows the seed and copies it to the clipboard, once the
/// boss lock allows it.
/// </summary>
internal static class Commands
{
    public static void Register()
    {
        // A failure to create the command is only logged as a warning, so plug-in startup carries
        // on.
        try
        {
            new Terminal.ConsoleCommand(
                "seed",
                "WorldSeed: show the world seed and copy it to the clipboard",
                Run);
        }
        catch (System.Exception exception)
        {
            WorldSeedPlugin.Log.LogWarning("Couldn't add console commands: " + exception.Message);
        }
    }

    private static void Run(Terminal.ConsoleEventArgs args)
    {
        string seed = WorldSeedPlugin.Seed;

        // Seed is null both when no world is loaded and when its seed name is empty.
        if (seed == null)
        {
            Say(args, "WorldSeed: load into a world first.");
        }
        else if (!WorldSeedPlugin.Unlocked)
        {
            Say(args, "WorldSeed: " + WorldSeedPlugin.LockedText);
        }
        else
        {
            GUIUtility.systemCopyBuffer = seed;
            Say(args, "WorldSeed: the seed of this world is " + seed + " (copied to the clipboard).");
        }
    }

    private static void Say(Terminal.ConsoleEventArgs args, string text)
    {
        // Without a console context, the reply goes to the log.
        if (args?.Context != null)
        {
            args.Context.AddString(text);
        }
        else
        {
            WorldSeedPlugin.Log.LogInfo(text);
        }
    }
}
