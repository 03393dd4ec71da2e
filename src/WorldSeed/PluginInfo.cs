namespace WorldSeed;

/// <summary>
/// Repeats ModVersion in WorldSeedPlugin; both must change together.
/// </summary>
internal static class PluginInfo
{
    public const string Version = "1.0.0";
}
