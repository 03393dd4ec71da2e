namespace WorldSeed;

/// <summary>
/// The plug-in's version, which WorldSeedPlugin.ModVersion takes.
/// </summary>
internal static class PluginInfo
{
    public const string Version = "1.0.0";
}
